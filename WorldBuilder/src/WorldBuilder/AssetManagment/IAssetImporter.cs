/*
 * Turns files or streams into Unity objects: audio clips, image frames, video URLs, models, text,
 * cubemap materials and WBMaterial objects. The methods returning IEnumerator are stepped as Unity
 * coroutines and deliver their results through callbacks; PDF and PowerPoint imports hand back
 * lists of strings rather than objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UIElements;

namespace WorldBuilder.AssetManagment
{
    public interface IAssetImporter
    {
        IEnumerator ImportAudioFromMemoryStream(MemoryStream ms, System.Action<AudioClip> callback, string filename);
        List<TextureFrame> ImportImage(Stream stream, string path);
        string ImportVideoFileUrl(string path);
        IEnumerator CreateTempPDFImages(string path, System.Action<List<string>> resultCallback);
        IEnumerator CreateTempPowerPointImages(string path, System.Action<List<string>, string> resultCallback);
        GameObject ImportModel(Stream stream, string path);
        List<TextureFrame> ImportImage(string path);
        string ImportText(Stream stream);
        Material ImportCubemapMaterial(string path);
        Material ImportCubemapMaterial(Stream stream, string path);
        WBMaterial ImportMaterial(Stream stream, string path);
        IEnumerator LoadModel3D(Stream stream, string path, System.Action<object> onLoaded);
    }
}
