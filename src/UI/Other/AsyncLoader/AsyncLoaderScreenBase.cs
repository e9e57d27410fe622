/*
 * Empty base for the async loader screen, adding no members to Container.
 */
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Components;
using UnityEngine.UI.Windows.Plugins.Flow;
using UnityEngine.UI.Windows.Types;
using UnityEngine.UI.Extensions;

namespace MW2.UI.Other.AsyncLoader
{
	public class AsyncLoaderScreenBase : Container
	{
		
	}
}
