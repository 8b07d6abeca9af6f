/*
 * Holds the chosen item index and the click sounds; it has no behaviour.
 */
using UnityEngine;

public class UI : MonoBehaviour
{
    public int chooseItem;

    public AudioSource clickSnd;
    public AudioSource clickCamoSnd;
    public AudioSource clickPartSnd;
    public AudioSource clickBackSnd;
    public AudioSource clickLaserSnd;
}
