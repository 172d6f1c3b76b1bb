/*
 * Static helpers that convert between screen and world space through Camera.main, parse enums,
 * convert strings to and from UTF-8, and hold the demo level limit used by GamePrefManager. One
 * helper turns the intro off for players who already have a score on the first scene.
 */
using System;
using UnityEngine;
using VeldeFen.GolfClubWasteland;

public static class Utils
{
    public static Vector3 WorldCordinates(Vector3 inputPos)
    {
        // Screen z acts as depth from the camera, so a camera at z -10 facing +z maps the point
        // onto world z 0.
        Vector3 screenPosFromTouch = new Vector3(inputPos.x, inputPos.y, -Camera.main.transform.position.z);
        Vector3 camPosition = Camera.main.ScreenToWorldPoint(screenPosFromTouch);

        return camPosition;
    }

    public static Vector3 WorldToCanvas(Vector3 inputPos)
    {
        return Camera.main.WorldToScreenPoint(inputPos);
    }

    public static T ParseEnum<T>(string value) => (T) Enum.Parse(typeof(T), value);

    /// <summary>
    /// Acts only while no intro value is stored, the GameManager exists with at least one scene,
    /// and that first scene has a nonzero score.
    /// </summary>
    public static void TurnOffIntroIfNecesarry()
    {
        if (!GamePrefManager.IsIntroEverWritten() &&
            GameManager.instance != null &&
            GameManager.instance.GetSceneListItems().Count > 0 &&
            GamePrefManager.GetSceneScore(GameManager.instance.GetSceneListItems()[0].FileName) != 0)
        {
            GamePrefManager.SetShouldPlayIntro(false);
        }
    }

    public static byte[] ToBytes(string s) => System.Text.Encoding.UTF8.GetBytes(s);

    public static string FromBytes(byte[] bytes) => System.Text.Encoding.UTF8.GetString(bytes);

    public static int NUM_OF_DEMO_LEVELS = 6;

    #region CHECKIN_BUILD
    public static bool IsDemoBuild()
    {
        return false;
    }
    #endregion
}
