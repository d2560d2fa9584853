using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Prime31;

public class STWData : MonoBehaviour
{
	public class Segment
	{
		[P31DeserializeableField("probability")] public int probability;
		[P31DeserializeableField("prize")] public string prize;			// e.g. "token", "permits", ... .
		[P31DeserializeableField("quantity")] public int quantity;		// Amount of the prize e.g if prize is "permits" then this will be 200.

		// Computed members.

		public STW.PrizeType prizeType;
		public int min;
		public int max;
		public int index;	// in segment array.

		public override string ToString()
		{
			return string.Format("[STWData.Segment probability={0} prize={1} quantity={2} prizeType={3} min={4} max={5} index={6}]", new object[]{probability, prize, quantity, prizeType, min, max, index});
		}
	}

	public class TokenPrize
	{
		[P31DeserializeableField("tokens")] public int tokens;
		[P31DeserializeableField("prize")] public string prize;			// e.g. "ID_9", "permits", ... .
		[P31DeserializeableField("level")] public int level;			// For items with levels, the upgrade level.
		[P31DeserializeableField("quantity")] public int quantity;		// The quantity of the prize e.g. 200 permits.

		// Computed members.

		public STW.PrizeType prizeType;
		public int index; // in tokenPrizes array.

		public override string ToString()
		{
			return string.Format("[STWData.TokenPrize tokens={0} prize={1} level={2} quantity={3} prizeType={4} index={5}]", new object[]{tokens, prize, level, quantity, prizeType, index});
		}
	}

	public class Root
	{
		[P31DeserializeableField("spin_cost")] public int spinCost;
		[P31DeserializeableField("segments", typeof(Segment), true)] public List<Segment> segments;
		[P31DeserializeableField("token_prizes", typeof(TokenPrize), true)] public List<TokenPrize> tokenPrizes;
	}

	private	Root m_Root;

	public int spinCost
	{
		get{ return m_Root.spinCost; }
	}

	public List<Segment> segments
	{
		get{ return m_Root.segments; }
	}

	public List<TokenPrize> tokenPrizes
	{
		get{ return m_Root.tokenPrizes; }
	}

	void Awake()
	{
	}

	/// <summary>
	/// Returns null when no segment band contains r.
	/// </summary>
	public Segment FindSegment(int r)
	{
		return segments.Where(s => s.min <= r && r <= s.max).FirstOrDefault();
	}

	public static TextAsset textAsset;

	public void Load()
	{
		// Cached statically so the file is read once per session.
		if (textAsset == null)
		{	string path = "STW";
			textAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));
		}

		m_Root = LoadFromText(textAsset.text);

// Assign indices.
		int index = 0;
		int n = 0;
		foreach(Segment s in segments)
		{	s.index = index;
			index++;

// Convert prize string to prize enum.
			s.prizeType = (STW.PrizeType)System.Enum.Parse(typeof(STW.PrizeType), s.prize, true);

// Calc min and max.
			s.min = n;
			// Bands are consecutive and inclusive: probabilities 300 and 700 give 0..299 and
			// 300..999; a zero probability gives an empty band.
			n += s.probability - 1;
			s.max = n;
			n++;
		}

		index = 0;
		foreach(TokenPrize tp in tokenPrizes)
		{	tp.index = index;
			index++;

			// Prizes starting with "ID_" are car parts and keep the unknown type, which the award
			// code uses to tell parts from other prizes.
			if (tp.prize.StartsWith("ID_"))
			{	// Car parts are resolved through player progress.
				tp.prizeType = STW.PrizeType.unknown;
			}
			else
			{	// Convert prize string to prize enum.
				tp.prizeType = (STW.PrizeType)System.Enum.Parse(typeof(STW.PrizeType), tp.prize, true);
			}
		}
	}

	Root LoadFromText(string text)
	{
		string json = text;
		Dictionary<string, object> dictionary = json.dictionaryFromJson();
		Dev.Assert(dictionary);
		
		Root root = dictionary.toClass<Root>();
		return root;
	}
}
