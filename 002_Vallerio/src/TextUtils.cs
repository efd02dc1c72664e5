/*
 * Creates a GameObject with a TextMesh and sets its placement, text style and render order; the
 * second overload fills in defaults and calls the first.
 */
using UnityEngine;

public class TextUtils
{
    public static TextMesh CreateWorldText(Transform parent, string text, Vector3 localPosition, Vector3 rotation, int fontSize, Color color, TextAnchor textAnchor, TextAlignment textAlignment, int sortingOrder)
    {
        GameObject gameObject = new GameObject("World_text", typeof(TextMesh));
        Transform transform = gameObject.transform;
        // Passing false makes localPosition relative to the parent, while the rotation below is
        // set in world space.
        transform.SetParent(parent, false);
        transform.localPosition = localPosition;
        transform.rotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);

        TextMesh textMesh = gameObject.GetComponent<TextMesh>();
        textMesh.anchor = textAnchor;
        textMesh.alignment = textAlignment;
        textMesh.text = text;
        textMesh.fontSize = fontSize;
        textMesh.color = color;
        // sortingOrder is set on the MeshRenderer the TextMesh draws through; within a sorting
        // layer, higher values draw over lower ones.
        textMesh.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;

        return textMesh;
    }

    public static TextMesh CreateWorldText(string text, Transform parent = null, Vector3 localPosition = default(Vector3), Vector3 rotation = default(Vector3),
        int fontsize = 40, Color? color = null, TextAnchor textAnchor = TextAnchor.UpperLeft, TextAlignment textAlignment = TextAlignment.Left, int sortingOrder = 5000)
    {
        // A Color cannot be a default parameter value, so null stands in for white.
        if (color == null)
			color = Color.white;

        return CreateWorldText(parent, text, localPosition, rotation, fontsize, (Color)color, textAnchor, textAlignment, sortingOrder);
    }
}
