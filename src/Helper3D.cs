/*
 * Shows one child of the scene object "3D" at a time, picked from a dropdown, and lets the arrow
 * keys spin it about its vertical axis. Start gathers the materials of every model and points
 * renderers whose material name was already seen at that earlier material, so each name ends up as
 * one shared material. It also records which materials each model added first. Whenever a model is
 * shown or the application regains focus, each of that model's materials looks for an image under
 * the textures folder named after its main texture. If that file changed since the model's last
 * check, it is loaded in, and the texture names are listed in a text field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Helper3D : MonoBehaviour {
    private List<Transform> models;

    /// <summary>
    /// Index into models of the model now visible; showModel, Update and checkTextures all read it.
    /// </summary>
    private int curentModel;

    private readonly string subDirName = "assets/textures/";

    private List<Material> allMaterials;

    private List<List<Material>> modelsMaterials;

    /// <summary>
    /// One entry per model, holding when its textures were last checked; starting at
    /// DateTime.MinValue makes the first check load any file that exists.
    /// </summary>
    private List<DateTime> lastChecks;

    private Text UsingTextures;

    // Use this for initialization
    private void Start() {
        var root = GameObject.Find("3D").transform;
        models = new List<Transform>(root.childCount);
        var modelInfos = new List<string>(root.childCount);
        modelsMaterials = new List<List<Material>>(root.childCount);
        allMaterials = new List<Material>(root.childCount * 2);
        lastChecks = new List<DateTime>(root.childCount);
        for (int i = 0; i < root.childCount; i++) {
            modelsMaterials.Add(new List<Material>(2));
            lastChecks.Add(DateTime.MinValue);
            models.Add(root.GetChild(i));
            modelInfos.Add(models[i].name);
            var renderers = models[i].GetComponentsInChildren<Renderer>(true);
            foreach (var renderer in renderers) {
                Material sameNameMaterial = null;
                // If several stored materials share the name, the last match wins; sharing one
                // material object means a texture reloaded on it shows on every renderer using
                // that name.
                foreach (var material in allMaterials) {
                    if (material.name != renderer.material.name) {
                        continue;
                    }
                    sameNameMaterial = material;
                }
                if (sameNameMaterial != null) {
                    renderer.material = sameNameMaterial;
                }
                else {
                    // Only the model that first brings a material name lists it, so later models
                    // that reuse the name do not reload or show it.
                    modelsMaterials[i].Add(renderer.material);
                    allMaterials.Add(renderer.material);
                }
            }
        }
        UsingTextures = GameObject.Find("UsingTextures").GetComponentInChildren<Text>();
        Dropdown mesh_dropdawn = GetComponentInChildren<Dropdown>();
        mesh_dropdawn.AddOptions(modelInfos);
        mesh_dropdawn.onValueChanged.AddListener(showModel);
        mesh_dropdawn.value = 0;
        showModel(0);
    }

    private void Update() {
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.LeftArrow)) {
            // Left turns +40 degrees per second and right -40; scaling by deltaTime keeps the
            // speed frame-rate independent, e.g. holding for 0.5 s turns 20 degrees.
            float angle = Input.GetKey(KeyCode.LeftArrow) ? 40 : -40;
            models[curentModel].localRotation *= Quaternion.Euler(0, angle * Time.deltaTime, 0);
        }
    }

    private void showModel(int index) {
        // Hiding the old model before showing the new one keeps it visible when index equals
        // curentModel, as on the first call from Start with both at 0.
        models[curentModel].gameObject.SetActive(false);
        models[index].gameObject.SetActive(true);
        curentModel = index;
        checkTextures();
        string info = string.Empty;
        foreach (var material in modelsMaterials[curentModel]) {
            info += material.mainTexture.name + '\n';
        }
        UsingTextures.text = info;
    }

    private void checkTextures() {
        // Returns if Start has not yet built the lists, e.g. on a focus event that arrives
        // earlier.
        if (modelsMaterials == null) {
            return;
        }
        foreach (var material in modelsMaterials[curentModel]) {
            Texture newTexture = LoadNewTexture(material.mainTexture.name, lastChecks[curentModel]);
            if (newTexture)
                material.mainTexture = newTexture;
        }
        // The stamp is taken after loading, so a file rewritten afterwards is picked up on the
        // next check.
        lastChecks[curentModel] = DateTime.Now;
    }

    private Texture LoadNewTexture(string fileName, DateTime lastCheck, float PixelsPerUnit = 100f, bool isMinimazed = true) {
        string path_as_file = subDirName + fileName;

        // When both files exist the .jpg is used.
        if (!File.Exists(path_as_file + ".jpg") && !File.Exists(path_as_file + ".png"))
            return null;

        path_as_file += File.Exists(path_as_file + ".jpg") ? ".jpg" : ".png";
        // A file last written before the previous check is treated as already loaded; null leaves
        // the material's texture as it is.
        if (File.GetLastWriteTime(path_as_file) < lastCheck)
            return null;

        byte[] FileData = File.ReadAllBytes(path_as_file);

        // LoadImage resizes the texture to the image, so 4x4 is only a starting size.
        Texture2D Tex2D = new Texture2D(4, 4, TextureFormat.DXT1, isMinimazed);
        // Naming the texture after the file base name keeps later lookups through mainTexture.name
        // pointing at the same file.
        Tex2D.name = fileName;
        if (Tex2D.LoadImage(FileData))
            return Tex2D;
        return null;
    }

    private void OnApplicationFocus(bool hasFocus) {
        if (hasFocus) {
            checkTextures();
        }
    }
}
