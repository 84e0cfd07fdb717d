using System;

/// <summary>
/// A store client, as InAppPurchase uses it.
/// </summary>
public interface IInAppService
{
    event Action<string> SuccessEvent;
    event Action<string> OnRestoreEvent;
    event Action<string> OnRestoreFailedEvent;
    event Action<string> CanceledEvent;
    event Action<string> FailedEvent;
    event Action<string> OnIAPInfoEvent;

    void Init();
    void Buy(string _productId);
    void Restore();
    void UnInit();
}
