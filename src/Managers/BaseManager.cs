/*
 * IManager splits startup into three coroutine stages, each taking a completion callback, plus a
 * caption key; IBaseManager is told of each created manager and takes a callback of manager and
 * float; IConnector's Init and SetToken return the connector itself, so calls can be chained.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI.Windows;
using UnityEngine.UI.Windows.Plugins.Localization;

namespace MW2.Managers
{
	public interface IBaseManager
	{
		void OnCreateManager(IManager manager);
		void SetCallback(Action<IManager, float> onManager);
	}
	
	public interface IConnector
	{
		IConnector Init(Action callbackLogout, Action<ServerApi.IResponse> callbackNotAuth);
		IConnector SetToken(string token);
	}
	
	public interface IManager
	{
		void                  OnCreate();
		IEnumerator           Initialize(Action callback);
		IEnumerator           InitializeLate(Action callback);
		IEnumerator           InitializeAfterAuth(Action callback);
		LocalizationKey       GetCaption();
	}
}
