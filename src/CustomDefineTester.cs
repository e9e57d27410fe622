/*
 * Component with empty Start and Update methods, so it adds no behaviour.
 */
using UnityEngine;

public class CustomDefineTester : MonoBehaviour
{
    private void Start()
    {
        
    }
    
    private void Update()
    {
        
    }
}
