/*
 * Captures the screen to "screenshotmygame.png" under persistentDataPath, loads that file back
 * into a Sprite shown on this object's Image, and passes the file path to NativeShare.
 * TakeScreenshot is the static entry point: takeScreenshot captures, waits, then calls GetPhoto,
 * which starts ShareScreenshot. Instance is the most recently started component.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;

public class ShareImage : MonoBehaviour
{
    [TextArea(3, 10)]
    public string messageBody;
    public string messageSubject;
    public string messageUrl;

    public static ShareImage Instance { get; private set; }
    public Sprite Sprite { get; private set; }

    bool isProcessing = false;
    Image image;

    public void ShareBtnPress()
    {
        if (!isProcessing)
            StartCoroutine(ShareScreenshot());
    }

    private IEnumerator ShareScreenshot()
    {
        isProcessing = true;

        string destination = Path.Combine(Application.persistentDataPath, "screenshotmygame.png");

        // In the editor, the flag is set and cleared but nothing is shared.
        if (!Application.isEditor)
        {
            NativeShare.ShareMultiple(messageBody,
                new string[] { destination }, messageUrl,
                messageSubject, "image/png", false, "Select sharing app");
        }
        isProcessing = false;

        yield return null;
    }

    private IEnumerator takeScreenshot()
    {
        ScreenCapture.CaptureScreenshot("screenshotmygame.png");
        // The fixed real-time wait gives the capture time to be written before GetPhoto reads the
        // file back; it also runs while timeScale is zero.
        yield return new WaitForSecondsRealtime(1.5f);
        GetPhoto();
    }

    IEnumerator captureScreenshot()
    {
        // Waiting for the end of the frame lets ReadPixels copy a fully rendered frame.
        yield return new WaitForEndOfFrame();
        Texture2D screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screen.Apply();
        byte[] bytes = screen.EncodeToPNG();

        string filePath = Application.persistentDataPath + "/screenshotmygame.png";
        File.WriteAllBytes(filePath, bytes);

        yield return new WaitForSeconds(1);

        GetPhoto();
    }

    public void GetPhoto()
    {
        string imagePath = Application.persistentDataPath + "/screenshotmygame.png";
        byte[] FileData = File.ReadAllBytes(imagePath); //give your path
        // The 2×2 size is only a starting size, because LoadImage resizes the texture to the
        // decoded image.
        Texture2D Tex2D = new Texture2D(2, 2, TextureFormat.RGB24, false);

        bool loaded = Tex2D.LoadImage(FileData);
        // Reads the file once more if the bytes do not decode; a file that still does not decode
        // is not shared.
        if (!loaded)
        {
            print("image load failed");
            FileData = File.ReadAllBytes(imagePath);
            loaded = Tex2D.LoadImage(FileData);
        }
        if (!loaded)
            return;

        print("Image load success: " + loaded);
        // The pivot (0, 0) is the sprite's bottom-left corner, at 100 pixels per unit.
        Sprite = Sprite.Create(Tex2D, new Rect(0.0f, 0.0f, Tex2D.width, Tex2D.height), new Vector2(0.0f, 0.0f), 100.0f);
        if (image != null)
            image.sprite = Sprite;
        StartCoroutine(ShareScreenshot());
    }

    private void Start()
    {
        Instance = this;
        image = GetComponent<Image>();
    }

    public static void TakeScreenshot()
    {
        if (Instance != null)
            Instance.StartCoroutine(Instance.takeScreenshot());
    }
}
