/*
 * Base component for screen GUI elements, handling layout and animation for a hierarchy of these
 * elements. Resize turns the design rect into a pixel rect: it scales by Core.YRate, offsets by
 * the transform position as a fraction of the screen, and scales about the centre by the local
 * scale times the ancestors' scale. A root element then resizes every descendant in order. Playing
 * a clip puts this element and all its descendants in the PLAYING state, makes them unclickable
 * and dynamic, and saves their enabled and dynamic flags. StopAnimation undoes all of this. Update
 * calls StopAnimation once the clip ends.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Gui/Element")]
public class GuiElement : MonoBehaviour {
	public string mShowSound = "";
	public string mHideSound = "";
	/// <summary>
	/// Design-space rectangle, before scaling and positioning.
	/// </summary>
	public Rect mGuiRect = new Rect();

	public int mDrawOrder = 16;
	protected BaseGameScreen mCurrentGameScreen;
	public bool mEnabled = true;
	/// <summary>
	/// Enabled and dynamic values to restore when an animation stops. SetEnabled writes here during
	/// playback.
	/// </summary>
	private bool mTargetEnabled = true;
	private bool mTargetDinamic = false;
	private ElementState mState;
	/// <summary>
	/// True when this element's own clip set the PLAYING state, not a parent's.
	/// </summary>
	private bool mPlayingOwnAnimation;
	/// <summary>
	/// Final on-screen rectangle used for drawing and hit tests.
	/// </summary>
	protected Rect mRect = new Rect();

	public bool mIsDinamic = false;
	public bool mPlayAnimationAutomaticly = true;

	public bool AnimationPlaying {
		get {
			return mState == ElementState.PLAYING;
		}
	}


	/// <summary>
	/// Product of all ancestors' local scales; SetChildGuiScale keeps it current.
	/// </summary>
	public Vector3 ParentScale {
		get;
		set;
	}

	public Rect ScaledRect {
		get;
		set;
	}

	public Vector3 ParentDeltaPos {
		get;
		set;
	}

	public float X {
		get {
			return mRect.x;
		}
		set {
			mRect.x = value;
		}
	}

	public float Y {
		get {
			return mRect.y;
		}
		set {
			mRect.y = value;
		}
	}

	public float Width {
		get {
			return mRect.width;
		}
		set {
			mRect.width = value;
		}
	}

	public float Height {
		get {
			return mRect.height;
		}
		set {
			mRect.height = value;
		}
	}

	protected Animation mGuiAnimation;

	public bool Clickable = true;

	public string mStartAnimation;
	public string mEndAnimation;

	public enum ElementState {
		NONE,
		STABLE,
		PLAYING
	}

	public void Awake() {
        Clickable = true;
		ParentScale = Vector3.one;

		mGuiAnimation = gameObject.GetComponent<Animation>();
	}

	/// <summary>
	/// Without an Animation component the element is STABLE from the start. The start clip plays
	/// automatically only in play mode.
	/// </summary>
	public void Start() {
		if (mGuiAnimation == null) {
			SetState(ElementState.STABLE);
			return;
		}

		mTargetEnabled = mEnabled;
		mTargetDinamic = mIsDinamic;

		if (!string.IsNullOrEmpty(mStartAnimation) && mPlayAnimationAutomaticly && Application.isPlaying){
			PlayAnimation(mStartAnimation);
		}
	}

	public void SetData(BaseGameScreen _gameScreen) {
		mCurrentGameScreen = _gameScreen;
	}

	/// <summary>
	/// Example: with YRate 1.5, the rect (10,20,100,50) becomes (15,30,150,75).
	/// </summary>
	protected void ScaleRect(ref Rect _rect) {
		//scale
        _rect.x *= Core.YRate;
        _rect.y *= Core.YRate;
        _rect.width *= Core.YRate;
        _rect.height *= Core.YRate;
	}

	public virtual void Resize() {
        mRect = mGuiRect;
		ScaleRect(ref mRect);

		//position
		mRect.x += Screen.width * transform.position.x;
		// The transform x and y are fractions of the screen. Example: x=0.5 on an 800-pixel-wide
		// screen adds 400.
		mRect.y += Screen.height * transform.position.y;

		//Scale
		Vector3 scale = transform.localScale;
		scale.Scale(ParentScale);

		//position scale correction
		mRect.x -= mRect.width * scale.x / 2 - mRect.width / 2;
		mRect.y -= mRect.height * scale.y / 2 - mRect.height / 2;

		mRect.width *= scale.x;
		mRect.height *= scale.y;

		ScaledRect = mRect;

		//delta child
		List<GuiElement> children = new List<GuiElement>();
		int count = transform.GetChildCount();

		for (int i = 0; i < count; ++i) {
			GuiElement gui = transform.GetChild(i).GetComponent<GuiElement>();
			if (gui != null) {
				children.Add(gui);
			}
		}

		GuiElement parentGui = null;
		if (transform.parent != null) {
			parentGui = transform.parent.GetComponent<GuiElement>();
		}
		
		//correcting
		if (parentGui == null) {
			ParentScale = Vector3.one;
			SetChildGuiScale(this);
		}else {
			// Scales the child's offset from its parent's centre. Example: parent centre 400,
			// child centre 300, ParentScale 2 gives delta 100, so the child's centre moves to 200,
			// twice the original offset.
			Vector3 scaleVector = new Vector3(0,0,0);
			scaleVector.x = (parentGui.ScaledRect.x + parentGui.ScaledRect.width / 2 - (ScaledRect.x + ScaledRect.width / 2)) * ParentScale.x;
			scaleVector.y = (parentGui.ScaledRect.y + parentGui.ScaledRect.height / 2 - (ScaledRect.y + ScaledRect.height / 2)) * ParentScale.y;
			
			//fit pos to center
			Vector3 deltaCenter = new Vector3(0,0,0);
			deltaCenter.x = (parentGui.ScaledRect.x + parentGui.ScaledRect.width / 2 - (ScaledRect.x + ScaledRect.width / 2));
			deltaCenter.y = (parentGui.ScaledRect.y + parentGui.ScaledRect.height / 2 - (ScaledRect.y + ScaledRect.height / 2));
			
			Vector3 delta = new Vector3();
			delta.x = scaleVector.x - deltaCenter.x;
			delta.y = scaleVector.y - deltaCenter.y;
			
			mRect.x -= delta.x + ParentDeltaPos.x;
			mRect.y -= delta.y + ParentDeltaPos.y;

			// Children apply this shift through ParentDeltaPos on their own next Resize.
			foreach (GuiElement g in children) {
				g.ParentDeltaPos = delta;
			}
		}
	}

	/// <summary>
	/// Depth-first walk that gives each child its ancestors' combined scale and resizes it before
	/// going deeper.
	/// </summary>
	void SetChildGuiScale(GuiElement _childGui) {
		List<GuiElement> children = new List<GuiElement>();
		int count = _childGui.transform.GetChildCount();
		
		for (int i = 0; i < count; ++i) {
			GuiElement gui = _childGui.transform.GetChild(i).GetComponent<GuiElement>();
			if (gui != null) {
				children.Add(gui);
			}
		}

		foreach (GuiElement g in children) {
			g.ParentScale = _childGui.ParentScale;

			Vector3 p = g.ParentScale;
			p.Scale(_childGui.transform.localScale);

			g.ParentScale = p;

			g.Resize();
			SetChildGuiScale(g);
		}
	}
	
	public void Update() {
		// Only the element that started the clip watches for its end. Descendants share the
		// PLAYING state, but their flag is cleared.
		if (mState == ElementState.PLAYING && mGuiAnimation != null && mPlayingOwnAnimation) {
			if (!mGuiAnimation.isPlaying) {
				StopAnimation();
			}
		}
	}

	public void StopAnimation() {
		if (mGuiAnimation != null) {
			mGuiAnimation.Stop();
			SetState(ElementState.STABLE);
			RestoreTarget();
			Clickable = true;

			// GetComponentsInChildren also returns this object's own component, so the loop covers
			// the element itself.
			GuiElement[] guis = gameObject.GetComponentsInChildren<GuiElement>();
			foreach (GuiElement g in guis) {
				g.Clickable = true;
			}
		}
	}

	protected void SaveTarget() {
		mTargetEnabled = mEnabled;
		mTargetDinamic = mIsDinamic;
		
		GuiElement[] guis = gameObject.GetComponentsInChildren<GuiElement>();
		foreach (GuiElement g in guis) {
			g.mTargetEnabled = g.mEnabled;
			g.mTargetDinamic = g.mIsDinamic;
		}
	}

	protected void RestoreTarget() {
		mEnabled = mTargetEnabled;
		mIsDinamic = mTargetDinamic;
		
		GuiElement[] guis = gameObject.GetComponentsInChildren<GuiElement>();
		foreach (GuiElement g in guis) {
			g.mEnabled = g.mTargetEnabled;
			g.mIsDinamic = g.mTargetDinamic;
		}
	}
	
	/// <summary>
	/// Sets the state on the whole subtree and clears every own-animation flag, so callers must set
	/// mPlayingOwnAnimation afterwards.
	/// </summary>
	protected void SetState(ElementState _state) {
		mState = _state;
		GuiElement[] guis = gameObject.GetComponentsInChildren<GuiElement>();
		foreach (GuiElement g in guis) {
			g.mState = _state;
			g.mPlayingOwnAnimation = false;
		}
	}

	public void PlayAnimation(string _animationName) {
		// A disabled element, or one without an Animation component, ignores the request silently.
		if (!mEnabled)
			return;

		if (mGuiAnimation != null) {
			if (mState == ElementState.NONE || mState == ElementState.STABLE) {
				if (mGuiAnimation.GetClip(_animationName) != null) {
					mGuiAnimation.Play(_animationName);
					SetState(ElementState.PLAYING);
					mPlayingOwnAnimation = true;
					// SaveTarget runs before mIsDinamic is forced true, so the snapshot keeps the
					// values from before the animation.
					SaveTarget();
					Clickable = false;
					mIsDinamic = true;

					GuiElement[] guis = gameObject.GetComponentsInChildren<GuiElement>();
					foreach (GuiElement g in guis) {
						g.Clickable = false;
						g.mIsDinamic = true;
					}
				}else {
					Debug.LogError("animation clip named " + _animationName + " not found!");
				}
			}else if (mState == ElementState.PLAYING) {
				// A clip already playing is stopped first, so the recursive call finds the element
				// STABLE and starts the new clip.
				StopAnimation();
				PlayAnimation(_animationName);
			}else {
				Debug.LogError("animation named " + mGuiAnimation.name +" failed");
			}
		}
	}

	public virtual void SetEnabled(bool _enabled) {
		// During playback the change is deferred until StopAnimation restores the saved values.
		if (mState == ElementState.PLAYING) {
			mTargetEnabled = _enabled;
		}else {
			mEnabled = mTargetEnabled = _enabled;
		}
	}
}
