// Stand-in for the Vibration plug-in. The device is not rebuilt: each call writes one line, among
// what played, saying what the device would do.
public static class Vibration
{
    public static void Vibrate(long milliseconds) => UnityEngine.Engine.played.Add("vibrate " + milliseconds + " ms");
}
