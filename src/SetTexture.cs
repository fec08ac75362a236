/*
 * At Start, fills in a missing main texture on a shared sprite material, taking it from
 * DataBase.Instance.gameTexture by textureName and then calling Unload(false) on that entry.
 * istk2d takes priority over isngui. With istk2d_multi, tk2d collection material i uses the entry
 * textureName + "_tex" + (i+1), so material 0 uses "_tex1". A material that already has a texture
 * is skipped, so other components sharing it don't load it again.
 */
using UnityEngine;
public class SetTexture : MonoBehaviour {
    public bool istk2d;
    public bool istk2d_multi;
    public bool isngui;
    public string textureName;

    void Start()
    {
        if (istk2d)
        {
            if(istk2d_multi)
            {
                for(int i=0;i<GetComponent<tk2dSprite>().Collection.materials.Length;i++)
                {
                    if (GetComponent<tk2dSprite>().Collection.materials[i].mainTexture == null)
                    {
                        GetComponent<tk2dSprite>().Collection.materials[i].mainTexture = DataBase.Instance.gameTexture[textureName + "_tex"+(i+1)].mainAsset as Texture;
                        DataBase.Instance.gameTexture[textureName + "_tex" + (i+1)].Unload(false);
                    }
                }
            }
            else
            {
                if (GetComponent<tk2dSprite>().Collection.material.mainTexture == null)
                {
                    GetComponent<tk2dSprite>().Collection.material.mainTexture = DataBase.Instance.gameTexture[textureName].mainAsset as Texture;
                    DataBase.Instance.gameTexture[textureName].Unload(false);
                }
            }
        }
        else if (isngui)
        {
            if (GetComponent<UISprite>().atlas.spriteMaterial.mainTexture == null)
            {
                GetComponent<UISprite>().atlas.spriteMaterial.mainTexture = DataBase.Instance.gameTexture[textureName].mainAsset as Texture;
                DataBase.Instance.gameTexture[textureName].Unload(false);
            }
        }
    }
}
