/*
 * Skin sprites for one renderer; BuildMode shows the entry at the saved skin index.
 */
using System.Collections.Generic;
using UnityEngine;

public class CamoItem : MonoBehaviour
{
    public List<Sprite> camo;
}
