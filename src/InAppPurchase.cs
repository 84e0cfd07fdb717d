/*
 * Routes in-app purchases through one store backend chosen in Awake: the Amazon component for both
 * Amazon build types, and the Google one otherwise. Buy and Restore forward to that backend, which
 * reports back through the events hooked up in Awake. The handlers raise mOnOperationComplete,
 * unlock the timer or level content in OptionsManager, save options and raise the matching
 * callback. Prices arrive as "id;price" strings and are cached for GetIAPPrice, and only one
 * purchase and one restore may be pending at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InAppPurchase : MonoBehaviour
{
    public event System.Action mOnOperationComplete;
    public System.Action mOnLevelsOpened;
    public System.Action mOnTimerUnlocked;
    public InAppPurchaseIOS mInAppIos;
    public InAppPurchaseGoogle mInAppGoogle;
    public InAppPurchaseAmazon mInAppAmazon;

    /// <summary>
    /// Product of the pending purchase; while it is non-empty, Buy ignores new requests until
    /// Canceled, Failed, OnDestroy or a Success for a known id sets it back to empty.
    /// </summary>
    string mLastProductId = null;
    
    Dictionary<string, string> mPriceData = new Dictionary<string, string>();
    bool mRestoreRequested = false;
    /// <summary>
    /// Backend chosen in Awake; every store call and event subscription goes through it.
    /// </summary>
    IInAppService mCurrent;

    private static InAppPurchase sInstance = null;
    public static InAppPurchase Instance
    {
        get
        {
            return sInstance;
        }
        private set
        {
            sInstance = value;
        }
    }

    public void Awake()
    {
        // Instance is assigned here, so it stays null until this component's Awake has run.
        Instance = this;
        
        mCurrent = mInAppGoogle;
        
        if (OptionsManager.CurrentBuildType == OptionsManager.BuildType.AMAZON)
        {
            mCurrent = mInAppAmazon;
        }
        if (OptionsManager.CurrentBuildType == OptionsManager.BuildType.AMAZONROW)
        {
            mCurrent = mInAppAmazon;
        }
        
        mCurrent.CanceledEvent += Canceled;
        mCurrent.FailedEvent += Failed;
        mCurrent.OnIAPInfoEvent += OnIAPInfo;
        mCurrent.OnRestoreEvent += OnRestore;
        mCurrent.OnRestoreFailedEvent += OnRestoreFailed;
        mCurrent.SuccessEvent += Success;
        
        // Handlers are attached before Init, so anything the backend raises from Init already
        // reaches them.
        mCurrent.Init();
    }

    public string GetIAPPrice(string _productId)
    {
        string ret;
        if (!mPriceData.TryGetValue(_productId, out ret))
        {
            // Ids not yet reported by OnIAPInfo show as N/A.
            return "N/A";
        }
        return ret;
    }

    public void Buy(string _productId)
    {
        Debug.Log("Buy : " + _productId);
        if (!string.IsNullOrEmpty(mLastProductId))
        {
            return;
        }
        mLastProductId = _productId;
        mCurrent.Buy(mLastProductId);
    }

    public void Restore()
    {
        Debug.Log("Restore");
        if (mRestoreRequested)
        {
            return;
        }

        mRestoreRequested = true;
        mCurrent.Restore();
    }

    public void OnRestore(string _ids)
    {
        Debug.Log("OnRestore : " + _ids);
        mRestoreRequested = false;

        if (mOnOperationComplete != null)
        {
            mOnOperationComplete();
        }

        // Restored ids come as a semicolon list; empty entries from leading, trailing or doubled
        // separators are skipped, and ids other than the two known products are ignored.
        string[] idSplit = _ids.Split(';');

        foreach (string id in idSplit)
        {
            if (string.IsNullOrEmpty(id))
            {
                continue;
            }

            if (id == OptionsManager.TimerUnlockedId)
            {
                OptionsManager.Instance.mTimerUnlocked = true;
                OptionsManager.Instance.SaveOptions();
                if (mOnTimerUnlocked != null)
                {
                    mOnTimerUnlocked();
                }
            }
            else if (id == OptionsManager.LevelsOpenedId)
            {
                OptionsManager.Instance.mLevelsOpened = true;
                OptionsManager.Instance.SaveOptions();
                if (mOnLevelsOpened != null)
                {
                    mOnLevelsOpened();
                }
            }
        }
    }
    
    public void OnRestoreFailed(string _e)
    {
        Debug.Log("OnRestoreFailed : " + _e);
        mRestoreRequested = false;
        if (mOnOperationComplete != null)
        {
            mOnOperationComplete();
        }
    }

    public void OnDestroy()
    {
        Debug.Log("Store Close");
        // The pending product is cleared before the backend store is released.
        mLastProductId = string.Empty;
        mCurrent.UnInit();
    }

    public void Canceled(string _e)
    {
        Debug.Log("IAP Canceled : " + _e);
        if (mOnOperationComplete != null)
        {
            mOnOperationComplete();
        }
        mLastProductId = string.Empty;
    }

    public void Success(string _e)
    {
        Debug.Log("IAP Success : " + _e);
        if (mOnOperationComplete != null)
        {
            mOnOperationComplete();
        }

        // Logged as a first paying user only while neither product is owned, checked before this
        // purchase sets its flag.
        if (!OptionsManager.Instance.mTimerUnlocked && !OptionsManager.Instance.mLevelsOpened)
        {
            FlurryAgent.Instance.logEvent("uniquePayingUser");
        }

        Dictionary<string, string> logData = new Dictionary<string, string>();
        logData.Add("IAP", _e);
        FlurryAgent.Instance.logEvent("Purchase Made", logData);
       
        // Which flag is set depends on the product stored by Buy, not on the string passed in.
        if (mLastProductId == OptionsManager.TimerUnlockedId)
        {
            OptionsManager.Instance.mTimerUnlocked = true;
            OptionsManager.Instance.SaveOptions();
            mLastProductId = string.Empty;
            if (mOnTimerUnlocked != null)
            {
                mOnTimerUnlocked();
            }
        }
        if (mLastProductId == OptionsManager.LevelsOpenedId)
        {
            OptionsManager.Instance.mLevelsOpened = true;
            OptionsManager.Instance.SaveOptions();
            mLastProductId = string.Empty;
            if (mOnLevelsOpened != null)
            {
                mOnLevelsOpened();
            }
        }

    }

    public void Failed(string _e)
    {
        Debug.Log("IAP Failed : " + _e);
        if (mOnOperationComplete != null)
        {
            mOnOperationComplete();
        }
        mLastProductId = string.Empty;

        Dictionary<string, string> logData = new Dictionary<string, string>();
        logData.Add("IAP", _e);
        FlurryAgent.Instance.logEvent("IAP Failed", logData);
    }
    
    public void OnIAPInfo(string _data)
    {
        Debug.Log("OnIAPInfo : " + _data);
        // Expects exactly two parts, so "a;1.99" caches 1.99 under a, and a later report for the
        // same id overwrites it.
        string[] strs = _data.Split(';');
        if (strs.Length != 2)
        {
            Debug.LogError("Bad IAP Info");
            return;
        }
        mPriceData[strs[0]] = strs[1];
    }
}
