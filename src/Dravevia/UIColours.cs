/*
 * Shared, read-only UI constants for the Dravevia namespace. UIColours holds opaque colours built
 * from byte channels, and UIDEPTH holds float depth values on a scale from 0 to 250. Nothing here
 * is computed at run time beyond the static initialisers.
 */
using UnityEngine;

namespace Dravevia
{
  /// <summary>
  /// Each entry is built as a Color32 with bytes from 0 to 255 and stored as a Color, so the
  /// implicit conversion divides every channel by 255; for example, RED's 234 becomes about 0.918.
  /// Every alpha is 255, so all entries are fully opaque.
  /// </summary>
  public static class UIColours
  {
    /// <summary>
    /// Fields are static readonly rather than const because Color is a struct, and C# does not
    /// allow a struct as a const.
    /// </summary>
    public static readonly Color RED = new Color32(234, 44, 0, 255);
    public static readonly Color LIGHT_BROWN = new Color32(172, 72, 23, 255);
    public static readonly Color BROWN = new Color32(75, 39, 25, 255);
    public static readonly Color YELLOW = new Color32(229, 173, 28, 255);
    public static readonly Color BLUE = new Color32(32, 69, 186, 255);
    public static readonly Color LIGHT_GREY = new Color32(204, 210, 216, 255);

    /// <summary>
    /// SUCCESS_TOP holds the same value (247, 213, 2) as SHARE_COLLECTION_YELLOW and
    /// STW_TEXT_YELLOW, but they are separate fields, so changing one leaves the others as they
    /// are.
    /// </summary>
    public static readonly Color SUCCESS_TOP = new Color32(247, 213, 2, 255);
    public static readonly Color SUCCESS_MID = new Color32(227, 105, 2, 255);
    public static readonly Color SUCCESS_BACK = new Color32(211, 56, 0, 255);

    public static readonly Color FAIL_TOP = new Color32(224, 18, 18, 255);
    public static readonly Color FAIL_MID = new Color32(121, 42, 45, 255);
    public static readonly Color FAIL_BACK = new Color32(74, 40, 39, 255);

    public static readonly Color DAMAGE_NONE = new Color32(62, 60, 56, 255);
    public static readonly Color DAMAGE_FULL = new Color32(255, 0, 0, 255);

    public static readonly Color WIDGETBAR_GETMORE = new Color32(51, 246, 18, 255);
    public static readonly Color WIDGETBAR_VIEWERS = new Color32(20, 210, 246, 255);

    public static readonly Color VIEWERREWARDS_NORMAL = new Color32(102, 122, 121, 255);
    /// <summary>
    /// Same channels as LIGHT_BROWN, but kept as a separate field.
    /// </summary>
    public static readonly Color VIEWERREWARDS_CARPART = new Color32(172, 72, 23, 255);

    public static readonly Color COLLECTION_BROWN = new Color32(216, 208, 169, 255);
    public static readonly Color COLLECTION_GREEN = new Color32(0, 137, 0, 255);

    public static readonly Color SHARE_COLLECTION_YELLOW = new Color32(247, 213, 2, 255);

	public static readonly Color STIGSTORE_TEXT_YELLOW = new Color32(237, 217, 98, 255);
	public static readonly Color STIGSTORE_TEXT_BLUE = new Color32(115, 213, 220, 255);

	public static readonly Color STW_TEXT_LIGHTYELLOW = new Color32(248, 255, 149, 255);
	public static readonly Color STW_TEXT_YELLOW = new Color32(247, 213, 2, 255);
  }

  /// <summary>
  /// The letters A to Z step by 10 from 0 to 250. Suffixed members fill the gaps between
  /// neighbours: M3 is 123, between M at 120 and N at 130, and J4, J5 and J6 sit between J at 90
  /// and K at 100.
  /// </summary>
  public static class UIDEPTH
  {
    public static readonly float A = 0.0f;

    public static readonly float B = 10.0f;
    public static readonly float C = 20.0f;
    public static readonly float D = 30.0f;
    public static readonly float E = 40.0f;
    public static readonly float F = 50.0f;
    public static readonly float G = 60.0f;
    public static readonly float H = 70.0f;
    public static readonly float I = 80.0f;
	public static readonly float J = 90.0f;
	public static readonly float J4 = 94.0f;
	public static readonly float J5 = 95.0f;
	public static readonly float J6 = 96.0f;
	public static readonly float K = 100.0f;
	public static readonly float K5 = 105.0f;
    public static readonly float L = 110.0f;
    public static readonly float M = 120.0f;
	public static readonly float M1 = 121.0f;
	public static readonly float M2 = 122.0f;
	public static readonly float M3 = 123.0f;
	public static readonly float M4 = 124.0f;
	public static readonly float M5 = 125.0f;
	public static readonly float M6 = 126.0f;
	public static readonly float M7 = 127.0f;
	public static readonly float M8 = 128.0f;
	public static readonly float M9 = 129.0f;
    public static readonly float N = 130.0f;
    public static readonly float O = 140.0f;
    public static readonly float P = 150.0f;
    public static readonly float Q = 160.0f;
    public static readonly float R = 170.0f;
	public static readonly float R5 = 175.0f;
    public static readonly float S = 180.0f;
    public static readonly float T = 190.0f;
    public static readonly float U = 200.0f;
    public static readonly float V = 210.0f;
    public static readonly float W = 220.0f;
    public static readonly float X = 230.0f;
    public static readonly float Y = 240.0f;
    public static readonly float Z = 250.0f;
  }
}
