// Stand-in for Photon's ExitGames.Client.Photon.Hashtable: a Dictionary whose indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object v;
				TryGetValue(key, out v);
				return v;
			}
			set { base[key] = value; }
		}
	}
}
