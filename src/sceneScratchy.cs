/*
 * Finds the "Texture" object on start and keeps its UITexture's main texture as a Texture2D;
 * Update builds a fully transparent white colour.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using LoL = LitJson.JsonMapper;

[Serializable]
public class sceneScratchy : MonoBehaviour
{
    public GameObject ScratchSurface;
    public Texture2D ScratchTexture;
    public void Start()
    {
        ScratchSurface = GameObject.Find("Texture");
        ScratchTexture = (Texture2D) ((UITexture) ScratchSurface.GetComponent(typeof(UITexture))).mainTexture;
    }
    public void Update()
    {
        Color color = Color.white;
        color.a = 0f;
    }
}
