/*
 * Exposes Unity's Time.time through the static curTime property.
 */
using UnityEngine;
using System;
using SOLVATOR;

[Serializable()]
public static class Utility
{
    public static float curTime
    {
        get
        {
            return Time.time;
        }
    }
}
