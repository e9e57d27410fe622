/*
 * Console sub-module whose public methods each make one call on
 * AssetBundlesModule.AssetBundleInfo. The print methods send the returned text to screen.AddLine,
 * while UnloadAll, SaveState, SaveSize and SaveToFile write nothing to the screen.
 */
using UnityEngine;
using System;
using MW2.Managers.Console.SubModules;

namespace MW2.Managers.Console.SubModules
{
	[AccessLevel(AccessGroup.Admin)][Alias("ab")]
	public class AssetBundlesConsoleModule : SubModuleBase
	{
		public AssetBundlesConsoleModule() { }


		[Executable][Help("Print saved bundles")]
		public void Print()
		{
			// The false argument is the only difference from PrintFull, which passes true.
			var text = AssetBundlesModule.AssetBundleInfo.GetTextData(false);
			screen.AddLine(text, false, true);
		}

		[Executable][Help("Print Full info")]
		public void PrintFull()
		{
			var text = AssetBundlesModule.AssetBundleInfo.GetTextData(true);
			screen.AddLine(text, false, true);
		}

		[Executable][Help("Unload all bundles and call GC")]
		public void UnloadAll()
		{
			AssetBundlesModule.AssetBundleInfo.UnloadAndClean();
		}

		[Executable][Help("Print all loaded bundles")]
		public void PrintLoaded()
		{
			var activeBundles = AssetBundlesModule.AssetBundleInfo.GetLoadedBundles();
			// Names are joined into a single space-separated line, so an empty collection prints
			// an empty line.
			var print = string.Join(" ", activeBundles);
			screen.AddLine(print, false, true);
		}

		[Executable][Help("Print active bundle list")]
		public void PrintActive(bool fullInfo=false)
		{
			// The false flag is the only difference from PrintActiveSize, and fullInfo is used
			// only by ToText's formatting.
			var activeBundles = AssetBundlesModule.AssetBundleInfo.GetActiveInfo(false);
			var text = AssetBundlesModule.AssetBundleInfo.ToText(activeBundles, fullInfo);
			screen.AddLine(text, false, true);
		}


		[Executable][Help("Print active bundles with size data")]
		public void PrintActiveSize(bool fullInfo = false)
		{
			var activeBundles = AssetBundlesModule.AssetBundleInfo.GetActiveInfo(true);
			var text = AssetBundlesModule.AssetBundleInfo.ToText(activeBundles, fullInfo);
			screen.AddLine(text, false, true);
		}

		[Executable][Help("Save current bundle info")]
		public void SaveState(string tag)
		{
			 // The tag is passed through unchanged, and SaveSize differs only by passing true.
			 AssetBundlesModule.AssetBundleInfo.SaveActiveState(tag, false);
		}

		[Executable][Help("Save current bundle info with size")]
		public void SaveSize(string tag)
		{
			AssetBundlesModule.AssetBundleInfo.SaveActiveState(tag, true);
		}

		[Executable][Help("Save data to file")]
		public void SaveToFile()
		{
			// Nothing is added to the screen, so success is not reported here.
			AssetBundlesModule.AssetBundleInfo.SaveToFile();
		}


	}
}
