/*
 * Reads and writes the system clipboard through GUIUtility's non-public static systemCopyBuffer
 * property. The property is found by reflection on first use and cached in a static field. If the
 * lookup fails, an exception is thrown on each access until a lookup succeeds.
 */
using System;
using System.Reflection;
using UnityEngine;


public class ClipboardHelper
{
    private static PropertyInfo m_systemCopyBufferProperty = null;
    private static PropertyInfo GetSystemCopyBufferProperty()
    {
        if (m_systemCopyBufferProperty == null)
        {
            m_systemCopyBufferProperty = typeof(GUIUtility).GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic);
            
            if (m_systemCopyBufferProperty == null)
                throw new Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
        }

        return m_systemCopyBufferProperty;
    }

    public static string clipBoard
    {
        get { return (string)GetSystemCopyBufferProperty().GetValue(null, null); }
        set { GetSystemCopyBufferProperty().SetValue(null, value, null); }
    }
}
