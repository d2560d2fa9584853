// The garage scene, and the part scenes that CarBuilder loads additively: one per scene named in
// IdToSceneMap, holding the model of each part mapped to it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class GarageScenes
    {
        // Wheel roots (back left, back right, front left, front right) and locators (top, front,
        // back, side left, side right, exhaust left, exhaust right) of a body, in metres.
        static readonly Vector3[] Wheels = { new Vector3(-0.8f, 0.35f, -1.3f), new Vector3(0.8f, 0.35f, -1.3f), new Vector3(-0.8f, 0.35f, 1.3f), new Vector3(0.8f, 0.35f, 1.3f) };
        static readonly Vector3[] Locators = { new Vector3(0f, 1.4f, 0f), new Vector3(0f, 0.6f, 2.1f), new Vector3(0f, 0.6f, -2.1f), new Vector3(-0.95f, 0.6f, 0f),
            new Vector3(0.95f, 0.6f, 0f), new Vector3(-0.4f, 0.3f, -2.1f), new Vector3(0.4f, 0.3f, -2.1f) };

        public static void Register()
        {
            Engine.RegisterScene(Game.GarageScene, BuildGarage);
            TextAsset map = (TextAsset)Resources.Load("IdToSceneMap", typeof(TextAsset));
            IEnumerable<string[]> rows = map.text.Split('\n').Where(l => !l.StartsWith("//"))
                .Select(l => l.Split(new[] { '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries)).Where(cells => cells.Length == 2);
            foreach (IGrouping<string, string> scene in rows.GroupBy(cells => cells[1], cells => cells[0]))
            {
                string[] ids = scene.ToArray();
                Engine.RegisterScene(scene.Key, () => BuildParts(ids));
            }
        }

        /// <summary>The garage: the car on its mark, the part menus and their popups.</summary>
        static void BuildGarage()
        {
            SceneBuilder b = new SceneBuilder();
            // The scene's start order: the back end first (the page reads it), the page's parts
            // before the page (which hides its object), and Garage last (it shows the page).
            GameObject garage = b.Add("Garage", typeof(GarageBackend), typeof(CarBuilder));
            b.Add("TopGarageMenuPage", typeof(LocationBar), typeof(PartChooser), typeof(PartProperties), typeof(StuntPanel), typeof(NewTopGarageMenuPage));
            b.AddTo(garage, typeof(Garage));
            b.Add("GarageCamera", typeof(GarageCamera), typeof(Camera));
            b.Add("GarageCollectionPopup", typeof(GarageCollectionPopup), typeof(CollectionImageMap));
            b.Use<Garage, NewTopGarageMenuPage>("m_TopMenuPage")
                .Size<GarageCollectionPopup>("m_ChassisRenderers", 3)
                .Size<StuntImageLUT>("m_Material", 13);
            b.Fill();
            // The part list scrolls by moving one camera, which all its scrolling renderers share.
            PartChooser chooser = b.Find<PartChooser>();
            foreach (NuiControlRenderer r in new[] { chooser.m_ScrollingBlendRenderer, chooser.m_ScrollingStencilTextRenderer,
                chooser.m_ScrollingGothicTextRenderer, chooser.m_ScrollingOverlayBlendRenderer })
            {
                r.m_RenderingCamera = chooser.m_ScrollingSolidRenderer.m_RenderingCamera;
            }
        }

        /// <summary>A part scene: a body with its wheel roots and locators for a chassis, a wheel
        /// to clone for tyres, an add-on made of bits for the rest. Each registers in Start.</summary>
        static void BuildParts(string[] ids)
        {
            SceneBuilder b = new SceneBuilder();
            // Each bit's locator: where a thrower's projectile sits, for one; and the moving pieces
            // that Car moves for the animated add-ons (up to four, for the swamp boat).
            b.Size<CarAddOnBit>("m_Locators", 1).Size<CarAddOnBit>("m_Children", 4);
            foreach (string id in ids)
            {
                CarPartData.carpartType type = CarPartData.FindTypefromIDString(id);
                // The pieces start before the part that holds them, which hands them to its manager
                // switched off.
                GameObject part = b.Add(id);
                if (type == CarPartData.carpartType.T_Chassis)
                {
                    CarWheels wheels = b.AddChild(part, "CarWheels", typeof(CarWheels)).GetComponent<CarWheels>();
                    b.AddTo(part, typeof(CarLocators), typeof(CarBody)).GetComponent<CarBody>().m_Id = id;
                    b.Fill();
                    Place(new[] { wheels.m_BackLeft, wheels.m_BackRight, wheels.m_FrontLeft, wheels.m_FrontRight }, Wheels);
                    CarLocators l = part.GetComponent<CarLocators>();
                    Place(new[] { l.m_Top, l.m_Front, l.m_Back, l.m_SideLeft, l.m_SideRight, l.m_ExhaustLeft, l.m_ExhaustRight }.Select(go => go.transform).ToArray(), Locators);
                }
                else if (type == CarPartData.carpartType.T_Tyres)
                {
                    b.AddTo(part, typeof(CloneableWheel)).GetComponent<CloneableWheel>().m_Id = id;
                }
                else
                {
                    // Sides hang a bit on each side locator; other add-ons one bit on theirs.
                    CarAddOnBit.Position[] positions = type == CarPartData.carpartType.T_Sides
                        ? new[] { CarAddOnBit.Position.Left, CarAddOnBit.Position.Right } : new[] { CarAddOnBit.Position.Default };
                    CarAddOnBit[] bits = positions.Select((position, i) =>
                    {
                        CarAddOnBit bit = b.AddChild(part, "Bit" + i, typeof(CarAddOnBit)).GetComponent<CarAddOnBit>();
                        bit.m_Position = position;
                        return bit;
                    }).ToArray();
                    CarAddOn addOn = b.AddTo(part, typeof(CarAddOn)).GetComponent<CarAddOn>();
                    addOn.m_Id = id;
                    addOn.m_Bits = bits;
                }
            }
            b.Fill();
        }

        static void Place(Transform[] transforms, Vector3[] places)
        {
            for (int i = 0; i < transforms.Length; i++)
            {
                transforms[i].localPosition = places[i];
            }
        }
    }
}
