/*
 * Server variants of ScriptableObject database items that add an integer client id, one for plain
 * items and one for items with info.
 */
using UnityEngine;
namespace MW2.Database {

	public class DatabaseServerItem<T>: DatabaseItem<T> where T : ScriptableObject {
		
		[Header("Server Client ID")]
		public int clientId;

	}

	public class DatabaseServerItemInfo<T>: DatabaseItemInfo<T> where T : ScriptableObject {
		
		[Header("Server Client ID")]
		public int clientId;
		
	}

}
