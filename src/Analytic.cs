/*
 * Starts the Unity Analytics SDK when the component starts, and sends a parameterless
 * PlayBtnPressed custom event on request.
 */
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;
using UnityEngine;

public class Analytic : MonoBehaviour{
	
	void Start () {
        UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_PROJECT_ID");
    }
    public void AnalyticPlayBtnPressed()
    {
        UnityAnalytics.CustomEvent("PlayBtnPressed", new Dictionary<string, object>());
    }
}
