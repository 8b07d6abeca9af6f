/*
 * References to one item's button, label, selection image and lock image, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class Item : MonoBehaviour
{
    public Button itemBtn;
    public Text text;
    public Image selectedImage;
    public Image lockImage;
}
