/*
 * Plays the finish point's reaction when a car earns money: a scale animation, a sound, and a
 * floating effect that shows the amount at this point. The effect prefab path is looked up once
 * from the scene's UI resource config and shared by every instance through a static field.
 */
using UnityEngine;
using Framework;

public class EndPointView : MonoBehaviour
{
    public static string ePrefabLoadPath
    {
        get
        {
            // Looked up on first use from the config entry for the current SceneId; a null or
            // empty value triggers the lookup again.
            if (string.IsNullOrEmpty(m_ePrefabLoadPath))
            {
                m_ePrefabLoadPath = Main.Instance.ConfigMgr.GetConfig<GamingUIResInfoAsset>().Infos[Main.Instance.GamePlayer.SceneId].MakeMoneyEffectPath;
            }
            return m_ePrefabLoadPath;
        }
    }
    private static string m_ePrefabLoadPath;

    private Animation _anim;

    void Awake()
    {
        _anim = GetComponent<Animation>();
    }

    public void OnActive( uint money )
    {
        _anim.Play( "EndPointScale" );

        AudioBridge.Play( AudioAssetInfo.GetLoadPathFromIndex( 4 ), 0.4f, 1.35f );

        Main.Instance.PlayEffect( ePrefabLoadPath, prefab =>
        {
            if (prefab)
            {
                prefab.transform.SetParent( Main.Instance.EffectLayer, false );
                prefab.name = "MakeMoneyEffect";

                UnityEngine.UI.Text _txt = prefab.transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
                _txt.text = MoneyUnit.MoneyToStrThree(money);

                // Set after SetParent, which used worldPositionStays false, so the effect lands on
                // this point's world position.
                prefab.transform.position = transform.position;
            }
        });
    }
}
