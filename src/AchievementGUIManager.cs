/*
 * Turns achievement ids into on-screen popups and shows them one at a time. Ids go into a queue
 * through ShowAchievement, and each frame Update dequeues one when no popup exists. ShowGUI then
 * builds the popup from a prefab, filling in the icon and name from the lookup table. Update moves
 * each popup through a three-step state machine: play the start clip, then the end clip, then
 * destroy it. It advances a step only when the popup's panel reports that no animation is playing.
 * Start must run first, because it creates the queue and the table that the other methods use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementGUIManager : MonoBehaviour {
	private Object mPrefab;
	/// <summary>
	/// Maps an achievement id to its icon resource path and display name; filled once in Start.
	/// </summary>
	private Dictionary<string, AchievementData> mAchievementsData;
	
	private GameObject mGUIObject = null;
	private GuiPanel mGUIObjectPanel = null;
	/// <summary>
	/// Ids waiting to be shown, in arrival order; null until Start has run.
	/// </summary>
	private Queue<string> mAchievementsQueue = null;

	/// <summary>
	/// Animation step of the current popup; reset to NONE each time a popup is destroyed.
	/// </summary>
	private GUIState mGUIState = GUIState.NONE;

	private class AchievementData {
		public string mIconId;
		public string mName;
		
		public AchievementData(string _icon, string _name) {
			mIconId = _icon;
			mName = _name;
		}
	}

	/// <summary>
	/// NONE means no clip has been started yet, SHOW means the start clip was played, and HIDE
	/// means the end clip was played.
	/// </summary>
	private enum GUIState {
		NONE,
		SHOW,
		HIDE
	}

	public void Start() {
		mPrefab = Resources.Load("Prefabs/GUI/Screens/AchievementScreen");

		mAchievementsQueue = new Queue<string>();

		// Dictionary.Add throws on a repeated key, so each id below must be distinct.
		mAchievementsData = new Dictionary<string, AchievementData>();
		mAchievementsData.Add("com.zalrizo.wakethecat.hall_complete", new AchievementData("GUI/Achivement_01", "Wake up!"));
		mAchievementsData.Add("com.zalrizo.wakethecat.kitchen_complete", new AchievementData("GUI/Achivement_01", "Cat Food"));
		mAchievementsData.Add("com.zalrizo.wakethecat.play_complete", new AchievementData("GUI/Achivement_01", "Play Time"));
		mAchievementsData.Add("com.zalrizo.wakethecat.store_complete", new AchievementData("GUI/Achivement_01", "Store Cupboard"));
		mAchievementsData.Add("com.zalrizo.wakethecat.yard_complete", new AchievementData("GUI/Achivement_01", "Yard Cat"));
		mAchievementsData.Add("com.zalrizo.wakethecat.hall_perfect", new AchievementData("GUI/Achivement_01", "Perfect Hall"));
		mAchievementsData.Add("com.zalrizo.wakethecat.kitchen_perfect", new AchievementData("GUI/Achivement_01", "Perfect Kitchen"));
		mAchievementsData.Add("com.zalrizo.wakethecat.play_perfect", new AchievementData("GUI/Achivement_01", "Perfect Playroom"));
		mAchievementsData.Add("com.zalrizo.wakethecat.store_perfect", new AchievementData("GUI/Achivement_01", "Perfect Storeroom"));
		mAchievementsData.Add("com.zalrizo.wakethecat.yard_perfect", new AchievementData("GUI/Achivement_01", "Perfect Yard"));
		mAchievementsData.Add("com.zalrizo.wakethecat.sleepy", new AchievementData("GUI/Achivement_02", "Sleepy Kitty"));
		mAchievementsData.Add("com.zalrizo.wakethecat.catlike", new AchievementData("GUI/Achivement_02", "Cat-like Reflexes"));
		mAchievementsData.Add("com.zalrizo.wakethecat.perpetual", new AchievementData("GUI/Achivement_02", "Perpetual Motion"));
		mAchievementsData.Add("com.zalrizo.wakethecat.nevergivup", new AchievementData("GUI/Achivement_02", "Never Give Up!"));
		mAchievementsData.Add("com.zalrizo.wakethecat.neversurrender", new AchievementData("GUI/Achivement_02", "Never Surrender!"));
		mAchievementsData.Add("com.zalrizo.wakethecat.happykitty", new AchievementData("GUI/Achivement_02", "Happy Kitty"));
		mAchievementsData.Add("com.zalrizo.wakethecat.curiosity", new AchievementData("GUI/Achivement_02", "Curiosity is Harmless"));
		mAchievementsData.Add("com.zalrizo.wakethecat.hint", new AchievementData("GUI/Achivement_02", "I get the hint"));
		mAchievementsData.Add("com.zalrizo.wakethecat.slippers", new AchievementData("GUI/Achivement_02", "Cosy Portal"));
		mAchievementsData.Add("com.zalrizo.wakethecat.button", new AchievementData("GUI/Achivement_02", "Push the Button"));
	}

	// Update is called once per frame
	public void Update ()
	{
		// A new popup is created only after the previous one is gone, so popups never overlap. If
		// ShowGUI rejects the id, no object is created and the next id is tried on the following
		// frame.
		if (mAchievementsQueue.Count > 0 && mGUIObject == null) {
			ShowGUI(mAchievementsQueue.Dequeue());
		}

		// Example: on the first idle frame NONE plays the start clip; when it ends, SHOW plays the
		// end clip; when that ends, HIDE destroys the popup. If a clip does not start,
		// AnimationPlaying stays false and the step advances on the next frame anyway.
		if (mGUIObject != null && !mGUIObjectPanel.AnimationPlaying) {
			if (mGUIState == GUIState.NONE) {
				mGUIObjectPanel.PlayAnimation(mGUIObjectPanel.mStartAnimation);
				mGUIState = GUIState.SHOW;
			}else if (mGUIState == GUIState.SHOW) {
				mGUIObjectPanel.PlayAnimation(mGUIObjectPanel.mEndAnimation);
				mGUIState = GUIState.HIDE;
			}else if (mGUIState == GUIState.HIDE) {
				mGUIState = GUIState.NONE;
				Destroy(mGUIObject);
				mGUIObject = null;
				mGUIObjectPanel = null;
			}
		}
	}

	public void ShowAchievement(string _id) {

		if (string.IsNullOrEmpty(_id))
			return;

		// A duplicate is dropped only while it is still waiting. The id being displayed has
		// already been dequeued, so it can be queued again.
		if (!mAchievementsQueue.Contains(_id)) {
			mAchievementsQueue.Enqueue(_id);
		}
	}

	private void ShowGUI(string _id) {
		AchievementData data;
		// Ids not in the table are dropped without any popup.
		if (!mAchievementsData.TryGetValue(_id, out data))
			return;

		mGUIObject = Instantiate(mPrefab) as GameObject;
		mGUIObjectPanel = mGUIObject.GetComponent<GuiPanel>();

		#region Icon
		// The prefab must have children named AchievementIcon and AchievementName, each with the
		// matching GUI component.
		GuiPanel panel = mGUIObject.transform.Find("AchievementIcon").gameObject.GetComponent<GuiPanel>();
		panel.mTexture = Resources.Load(data.mIconId) as Texture;
		#endregion
		#region Name
		GuiLabel label = mGUIObject.transform.Find("AchievementName").gameObject.GetComponent<GuiLabel>();
		label.mText = data.mName;
		#endregion
		
		// The popup survives scene loads, and Update's HIDE step still removes it.
		DontDestroyOnLoad(mGUIObject);
	}
}
