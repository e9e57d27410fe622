/*
 * Pairs a bundle resource with its dependency resources as a poolable entry; Release empties the
 * dependency list in place and drops the bundle reference.
 */
using System.Collections.Generic;
using Assets.Tools.Utils;

namespace AssetBundlesModule
{
    public class AssetBundleResourceModel : IPoolable
	{
		public IAssetBundleResource BundleResource;
		public List<IAssetBundleResource> Dependecies = new List<IAssetBundleResource>();

		public void Release()
		{
			if (Dependecies != null)
			{
				Dependecies.Clear();
			}

			BundleResource = null;
		}
	}
}
