// Stand-in for an inspector plug-in attribute: shows a field read-only, optionally only while another field has a given value (editor only).
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute {

    public readonly string fieldName;
    public readonly bool state;
    public readonly bool hideInInspector;
    public readonly bool inverse;

    public ReadOnlyAttribute() { }

    /// <summary>Read-only while the field fieldName equals state.</summary>
    public ReadOnlyAttribute(string fieldName, bool state = true, bool hideInInspector = false, bool inverse = false) {
        this.fieldName = fieldName;
        this.state = state;
        this.hideInInspector = hideInInspector;
        this.inverse = inverse;
    }

}
