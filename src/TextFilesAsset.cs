/*
 * A data-only ScriptableObject holding ten serialised TextAsset references, with no methods of its
 * own.
 */
using UnityEngine;

public class TextFilesAsset : ScriptableObject
{
  public TextAsset idToSceneMap;
  public TextAsset carAssets;
  public TextAsset exchange;
  public TextAsset goals;
  public TextAsset rewards;
  public TextAsset stunts;
  public TextAsset stuntsPartsAccess;
  public TextAsset viewersRewards;
  public TextAsset viewersToXPLink;
  public TextAsset translations;
}
