using UnityEngine;

// This Receiver takes a HSBColor and shows the resulting color as a hex label.
public class ExampleColorReceiver : MonoBehaviour {
    Color color = new Color();
    // This function gets invoked with a new color.
    void OnColorChange(HSBColor color) {
        // Unity requires colors to be in RGBA format, so we convert it here.
        this.color = color.ToColor();
    }
    //This function draws the label that tells you the color in hex.
    void OnGUI() {
        Rect rect = Camera.main.pixelRect;
        // Places the label to the right of screen centre, offset by a sixth of the screen height
        // plus 50 pixels.
        Rect test = new Rect(rect.center.x + rect.height / 6 + 50, rect.center.y, 100, 100);
        GUI.Label(test, "#" + ToHex(color.r) + ToHex(color.g) + ToHex(color.b));
    }
    string ToHex(float n) {
        // Scales a 0–1 channel to 0–255 and pads it to two hex digits, e.g. 0.5 gives 127, which
        // gives "7F".
        return ((int)(n * 255)).ToString("X").PadLeft(2, '0');
    }

}
