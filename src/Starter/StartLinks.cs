using System;
using MW2.Database;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace MW2.Starter
{
    public class StartLinks : MonoBehaviour
    {
        public DatabaseMap databaseMap;
        public UnityEngine.Object[] objects;
        public UnityEngine.Object[] editorDirectories;
        public static StartLinks instance;

        public void Awake()
        {
            instance = this;
        }
    }
}
