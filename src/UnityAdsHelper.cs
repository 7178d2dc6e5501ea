/*
 * Holds inspector-visible log toggles, a test-mode flag, per-platform game ID strings, and static
 * callback slots for finished, skipped, failed and continue outcomes.
 */
using System;
using UnityEngine;

public class UnityAdsHelper : MonoBehaviour
{

    public bool showInfoLogs = false;
    public bool showDebugLogs = false;
    public bool showWarningLogs = true;
    public bool showErrorLogs = true;

    string iosGameID = "";
    string androidGameID = "";

    public bool enableTestMode = true;

    static Action _handleFinished;
    static Action _handleSkipped;
    static Action _handleFailed;
    static Action _onContinue;
}
