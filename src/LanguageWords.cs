/*
 * Lazily builds, on first Instance access, a lookup from English to Chinese text taken from the
 * LanguageWords config asset, pairing the two word arrays by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageManager
{
    static LanguageManager _instance;
    public Dictionary<string, string> _dic;
    LanguageWords word;
    public LanguageManager()
    {
        word = Main.Instance.ConfigMgr.GetConfig<LanguageWords>();
        GetLanguageWordsDic();
    }
    public static LanguageManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LanguageManager();
            }
            return _instance;
        }
    }

    public void GetLanguageWordsDic()
    {
        _dic = new Dictionary<string, string>();
        for (int i = 0; i < word.enWords.Length; i++)
        {
            // Entries pair by index, so zhWords must be at least as long as enWords; a repeated
            // English word makes Add throw and stops the build.
            _dic.Add(word.enWords[i], word.zhWords[i]);
        }
    }
}

public class LanguageWords : ScriptableObject
{
    public string[] enWords;
    public string[] zhWords;
}
