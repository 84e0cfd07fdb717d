/*
 * Credits screen that loads its prefab, starts with an empty set of screen data, and closes on any
 * button click or on escape.
 */
using UnityEngine;

public class CreditsScreen : BaseGameScreen
{
    private ProfileManager.Profile mCurPlayer;

    public CreditsScreen()
    {
        mPrefabId = "Prefabs/GUI/Screens/CreditsScreen";
    }

    public override void SetData(GameScreenData _data, GameObject[] _screens)
    {
        base.SetData(_data, _screens);

        mScreenData = new GameScreenData();
    }

    public override bool OnClick(string _buttonId)
    {
        CloseScreen();

        return true;
    }

    public override void OnEscape()
    {
        base.OnEscape();

        CloseScreen();
    }
}
