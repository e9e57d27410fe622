/*
 * Unity component that checks for a Windows 7 host when created and applies custom cursor
 * textures.
 */
using System;
using UnityEngine;

namespace MW2.Managers.Cursors {
    public class CursorDrawer : MonoBehaviour {

        public bool isWindows7 { get; private set; }

        void Awake() {
            var osInfo = SystemInfo.operatingSystem;
            // True when Unity's operating system string contains Windows 7 anywhere.
            isWindows7 = osInfo.IndexOf("Windows 7") >= 0;
        }

        public void SetCursor(Texture2D cursor, Vector2 offset, CursorMode mode) {
            
            // A null texture leaves the current cursor unchanged.
            if (cursor != null) {
                UnityEngine.Cursor.SetCursor(cursor, offset, CursorMode.Auto);
            }
        }
    }
}
