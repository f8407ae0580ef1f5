using UnityEngine;
using System;
using LitJson;
using LuaInterface;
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
