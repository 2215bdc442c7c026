/*
 * Saves a PNG of what this object's Camera renders, at the screen size read in Start, whenever
 * takeScreenshot is set. The capture runs in LateUpdate and then clears the flag, and each file is
 * named with its size and a timestamp.
 */
using UnityEngine;
using System.IO;

public class TakeScreenshot : MonoBehaviour {

    // This must be the resolution we want to get the screenshot at
    public int resWidth;
    public int resHeight;

    public bool takeScreenshot = false;

    void Start() {
        // The screen size overwrites any inspector values, so captures match the screen at start.
        resWidth = Screen.width;
        resHeight = Screen.height;
    }

    public static string ScreenShotName(int width, int height) {
        return string.Format ("screenshot_{0}x{1}_{2}.png",
                              width, height,
                              System.DateTime.Now.ToString ("yyyy-MM-dd_HH-mm-ss"));
    }

    public static string ScreenShotNameAndPath(int width, int height) {
        return string.Format ("{0}/Screenshots/{1}", Application.dataPath, ScreenShotName (width, height));
    }

    void LateUpdate() {
        if (takeScreenshot) {
            TakeScreenshotFromCamera ();
            // Cleared after capture, so each request produces a single file.
            takeScreenshot = false;
        }
    }

    void TakeScreenshotFromApplication() {
        Application.CaptureScreenshot (ScreenShotName (resWidth, resHeight));
    }

    void TakeScreenshotFromCamera() {
        Camera camera = GetComponent<Camera> ();
        // Renders into an off-screen texture with a 24-bit depth buffer and reads it back, then
        // detaches and destroys that texture.
        RenderTexture rt = new RenderTexture (resWidth, resHeight, 24);
        camera.targetTexture = rt;
        Texture2D screenShot = new Texture2D (resWidth, resHeight, TextureFormat.RGB24, false);
        camera.Render ();
        // ReadPixels reads from the active RenderTexture, so it must be set before reading.
        RenderTexture.active = rt;
        screenShot.ReadPixels (new Rect (0, 0, resWidth, resHeight), 0, 0);
        camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy (rt);
        byte[] bytes = screenShot.EncodeToPNG ();
        Destroy (screenShot);
        string filename = ScreenShotNameAndPath (resWidth, resHeight);
        // File.WriteAllBytes does not create folders, so a Screenshots folder must already exist
        // under Application.dataPath.
        File.WriteAllBytes (filename, bytes);
        Debug.Log (string.Format ("Took screenshot to: {0}", filename));
    }
}
