/*
 * Provides localized strings by integer index: the first access to Instance builds one shared
 * object that reads five JSON text resources, keeps each entry's text for the language selected in
 * DataBase at that moment, and GetText then looks strings up by index.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json.Linq;

public class Language {
    private Language() { }

    static Language instance;
    public static Language Instance {
        get {
            if (instance == null) {
                instance = new Language();
                // The language is fixed at this first load, and later changes to selectLanguage
                // are not picked up because the instance stays cached.
                instance.loadXml();
            }
            return instance;
        }
    }

    Dictionary<int, string> languagelist = new Dictionary<int, string>();

    void loadXml() {
        // Resources.Load returns null for a missing asset, so data.text would then throw.
        TextAsset data = (TextAsset)Resources.Load("Stage/language_1_300", typeof(TextAsset));
        loadXml2(data.text);

        data = (TextAsset)Resources.Load("Stage/language_301_600", typeof(TextAsset));
        loadXml2(data.text);

        data = (TextAsset)Resources.Load("Stage/language_601_900", typeof(TextAsset));
        loadXml2(data.text);

        data = (TextAsset)Resources.Load("Stage/language_901_999", typeof(TextAsset));
        loadXml2(data.text);

        data = (TextAsset)Resources.Load("Stage/language_1000_end", typeof(TextAsset));
        loadXml2(data.text);




    }

    void loadXml2(string txt)
    {
        string text=string.Empty;

        var parsed = JObject.Parse(txt);
        // Each entry under root.language must carry an index field and a field named for the
        // selected language.
        var children = parsed["root"]["language"].Children().ToList();
        foreach (var data in children)
        {
            switch(DataBase.Instance.selectLanguage)
            {
                case TYPE_LANGUAGE.KOREAN:
                        text = data["korean"].ToString();   
                    break;
                case TYPE_LANGUAGE.ENGLISH:
                        text = data["english"].ToString();
                    break;
                case TYPE_LANGUAGE.PERSIA:
                        text = data["farsia"].ToString();
                    break;
                case TYPE_LANGUAGE.CHINATRADITIONAL:
                        text = data["chinatradi"].ToString();
                    break;
                case TYPE_LANGUAGE.INDONESIA:
                        text = data["indonesia"].ToString();
                        break;
            }
            // Dictionary.Add throws if the same index appears twice, within one file or across the
            // five files.
            languagelist.Add(int.Parse(data["index"].ToString()), text);
        }

    }

    /// <summary>
    /// Unknown indexes return the fixed text NOT MESSAGE instead of throwing.
    /// </summary>
    public string GetText(int index) {
        if(languagelist.ContainsKey(index))
        {
            return languagelist[index];
        }

        return "NOT MESSAGE";
    }
}
