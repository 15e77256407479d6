/*
 * Marker attribute for Vector fields, picked up by an inspector drawer.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class VectorPositionerAttribute : PropertyAttribute
{
}
