/*
 * Legal screen. The "back" button and escape close it, and three other button ids each open a
 * fixed external page through Application.OpenURL. The data the screen returns is a fresh empty
 * set.
 */
using UnityEngine;

public class EULAScreen : BaseGameScreen
{
    private ProfileManager.Profile mCurPlayer;

    public EULAScreen()
    {
        mPrefabId = "Prefabs/GUI/Screens/EULAScreen";
    }

    public override void SetData(GameScreenData _data, GameObject[] _screens)
    {
        base.SetData(_data, _screens);

        mScreenData = new GameScreenData();
    }

    public override bool OnClick(string _buttonId)
    {
        if (_buttonId == "back")
        {
            CloseScreen();
        }
        // This is a separate if, not an else-if, so "back" is also tested against the link ids. It
        // matches none of them, so only the close happens.
        if (_buttonId=="EULA")
        {
            Application.OpenURL("http://legal.publisher.example/legalapp/mobileeula/US/en/GM/");
        }
        else if (_buttonId == "Policy")
        {
            Application.OpenURL("http://legal.publisher.example/legalapp/WEBPRIVACY/US/en/PC/");
        }
        else if (_buttonId == "Terms")
        {
            Application.OpenURL("http://legal.publisher.example/legalapp/WEBTERMS/US/en/PC/");
        }

        return true;
    }

    public override void OnEscape()
    {
        base.OnEscape();

        CloseScreen();
    }
}
