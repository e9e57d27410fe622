/*
 * A Unity memory test driven by keys. Q takes a weak reference to the held TestMW2Mem, A drops the
 * strong field, D swaps this component for a fresh one, and C forces a collection. Each TestMW2Mem
 * allocates 8 * 1024 * 1024 = 8,388,608 bytes. It also creates an A whose Init subscribes A.Method
 * to the static caller delegate.
 */
using UnityEngine;
using System;

public class LinkTest : MonoBehaviour
{

    [NonSerialized]
    TestMW2Mem testMW2Mem = new TestMW2Mem();

    WeakReference r;

    public void Update()
    {
        if (Input.GetKeyUp(KeyCode.Q))
        {
            r = new WeakReference(testMW2Mem);
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            testMW2Mem = null;
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            gameObject.AddComponent<LinkTest>();
            DestroyImmediate(this);
        }
        if (Input.GetKeyUp(KeyCode.C))
        {
            GC.Collect();
        }
    }

    public static Action caller;

    public class A
    {
        public A() {}
        ~A() {}
        public void Init()
        {
            // After this line the static caller holds a delegate to this A, so the A stays
            // reachable as long as caller keeps it, whatever happens to the owner.
            LinkTest.caller += Method;
        }
        public void Method()
        {
            
        }
    }

    public class TestMW2Mem
    {
        public A instanceA;
        public byte[] a = new byte[8 * 1024 * 1024];
        public TestMW2Mem()
        {
            this.instanceA = new A();
            this.instanceA.Init();
        }
        ~TestMW2Mem()
        {
           
        }
        public void Update()
        {

        }
    }
}
