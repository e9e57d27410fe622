using System;
using UnityEngine;

/// <summary>
/// Полное описание метода и формата запросов смотри в MW2.ServerApi/API.md
/// </summary>
namespace MW2.ServerApi
{
	/// <summary>
	/// Унылый, не расширяемый формат передачи местами бинарнего сериализованного байт-кода
	/// </summary>
	public class LegacyBinDataTO : ModelTO
	{
		/// <summary>
		/// Cache of the last decoded bytes and the binData string they came from; both are compared
		/// by reference to skip re-encoding.
		/// </summary>
		byte[] _binDataEx;
		string _binData;

		/// <summary>
		/// Бинарные данные, Base64
		/// </summary>
		public string binData;

		/// <summary>
		/// Replay data, bytes (auto to/from bin data serialization)
		/// </summary>
		public byte[] binDataEx
		{
			// Decodes Base64 only when binData was replaced since the last read; a null binData
			// yields null.
			get
			{
				if (binData == _binData)
					return _binDataEx;
				
				_binData = binData;

				if (binData == null) _binDataEx = null;
				else _binDataEx = Convert.FromBase64String(binData);

				return _binDataEx;
			}

			// Assigning bytes rewrites binData as Base64 and keeps the cache in sync, so the next
			// get returns the same array without decoding.
			set
			{
				if (value == _binDataEx)
					return;

				_binDataEx = value;

				if (value == null) _binData = binData = null;
				else _binData = binData = Convert.ToBase64String(_binDataEx);
			}
		}
	}
}
