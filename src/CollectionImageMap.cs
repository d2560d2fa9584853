/*
 * Loads a JSON text asset in Awake and turns it into three lists (compact, utility and sports)
 * that map chassis ids to image names. GetImage searches compact first, then sports, then utility,
 * and returns the image of the first match. If no list holds the id, it logs an error and returns
 * null. The lists are assumed to be present once Awake has parsed the file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Prime31;

public class CollectionImageMap : MonoBehaviour {
	public class Mapping {
		[P31DeserializeableField("chassis")]
		public string chassis;
		[P31DeserializeableField("image")]
		public string image;
	}

	public class Root {
		[P31DeserializeableField(
			"compact"
			, typeof(CollectionImageMap.Mapping)
			, true
		)]
		public List<CollectionImageMap.Mapping> compact;
		[P31DeserializeableField(
			"utility"
			, typeof(CollectionImageMap.Mapping)
			, true
		)]
		public List<CollectionImageMap.Mapping> utility;
		[P31DeserializeableField(
			"sports"
			, typeof(CollectionImageMap.Mapping)
			, true
		)]
		public List<CollectionImageMap.Mapping> sports;
	}

	private CollectionImageMap.Root m_Root;

	void Awake() {
		TextAsset textFile = Resources.Load("Collection/CollectionImageMap", typeof(TextAsset)) as TextAsset;
		string rawText = textFile.text;
		m_Root = Utils.JsonRootFromJsonString<CollectionImageMap.Root>(rawText);
	}

	void Start () {
	
	}

	public string GetImage(string id) {
		// The first match wins, so if a chassis id appears in more than one list, only the
		// earliest list searched is used.
		CollectionImageMap.Mapping result = m_Root.compact.Where(m => m.chassis == id).FirstOrDefault();
		if (result == null)
			result = m_Root.sports.Where(m => m.chassis == id).FirstOrDefault();
		if (result == null)
			result = m_Root.utility.Where(m => m.chassis == id).FirstOrDefault();
		if (result == null) {
			Dev.LogError("CollectionImageMap: Key \"{0}\" not found", id);
			return null;
		}
		return result.image;
	}
}
