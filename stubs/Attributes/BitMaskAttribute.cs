// Stand-in for an inspector plug-in attribute: shows an int/enum field as a mask of the flags of an enum type (editor only).
using System;
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute {

    public readonly Type propType;

    public BitMaskAttribute(Type type) {
        this.propType = type;
    }

}
