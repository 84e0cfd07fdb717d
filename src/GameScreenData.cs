/*
 * Keeps values of any type under string keys; readers ask with a type, and a missing key and a
 * value of another type both give that type's default.
 */
using System.Collections.Generic;

/// <summary>
/// Values handed between screens, by key. A value counts only when it is of the asked type.
/// </summary>
public class GameScreenData
{
    private Dictionary<string, object> mData = new Dictionary<string, object>();

    public GameScreenData()
    {
    }

    public GameScreenData(GameScreenData _data)
    {
        if (_data != null)
        {
            // Builds a new table, so keys added later to either object stay apart; the stored
            // values themselves are shared, not copied.
            mData = new Dictionary<string, object>(_data.mData);
        }
    }

    public void AddData<T>(string _key, T _value)
    {
        mData[_key] = _value;
    }

    public void TryAddData<T>(string _key, T _value)
    {
        if (!mData.ContainsKey(_key))
        {
            mData.Add(_key, _value);
        }
    }

    public T TryGetData<T>(string _key)
    {
        object value;
        if (mData.TryGetValue(_key, out value) && value is T)
        {
            return (T)value;
        }
        return default(T);
    }

    public bool HasData<T>(string _key)
    {
        object value;
        return mData.TryGetValue(_key, out value) && value is T;
    }
}
