/*
 * Turns typed strings into numbers, vectors and colours. Each method calls a success callback with
 * the parsed value, or a failure callback otherwise. Multi-part inputs must be separated by
 * exactly a comma and a space. The animation, string and bool overloads do no checking and pass
 * their value straight to the success callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 지정된 숫자 값만 입력할 수 있도록 하는 체크 클래스
/// </summary>
public class ValueChecker
{
    /// <summary>
    /// 생성자
    /// </summary>
    public ValueChecker()
    { }

    #region FLOAT

    /// <summary>
    /// float 값 체크
    /// </summary>
    public void Check(string text, UnityAction<float> onSucceed, UnityAction onFailed)
    {
        bool isNum = float.TryParse(text, out float num);
        if (isNum)
        {
            onSucceed?.Invoke(num);
        }
        else
        {
            onFailed?.Invoke();
        }
    }

    /// <summary>
    /// int 값 체크
    /// </summary>
    public void CheckInteger(string text, UnityAction<int> complete, UnityAction error)
    {
        bool isNum = int.TryParse(text, out int num);
        if (isNum)
        {
            complete?.Invoke(num);
        }
        else
        {
            error?.Invoke();
        }
    }

    /// <summary>
    /// Vector3 입력 값 체크
    /// </summary>
    public void Check(string text, UnityAction<float?, float?, float?> onSucceed, UnityAction onFailed)
    {
        // comfirm input is vector 3 type only
        string[] vector3 = text.Split(", ");
        // Splitting on ", " means "1, 2, 3" yields three parts, while "1,2,3" yields one part and
        // fails here.
        if (vector3.Length != 3)
        {
            onFailed?.Invoke();
            return;
        }

        // comfirm input is number type only
        bool correctValueOfV3_X = float.TryParse(vector3[0], out float x);
        bool correctValueOfV3_Y = float.TryParse(vector3[1], out float y);
        bool correctValueOfV3_Z = float.TryParse(vector3[2], out float z);

        // All three parts must parse. One bad part, as in "1, a, 3", sends the whole input to
        // onFailed.
        if (correctValueOfV3_X && correctValueOfV3_Y && correctValueOfV3_Z)
        {
            onSucceed?.Invoke(x, y, z);
        }
        else
        {
            onFailed?.Invoke();
        }
    }

    #endregion // float

    #region BYTE

    /// <summary>
    /// ColorString -> Color 타입 체크
    /// </summary>
    public void CheckColor(string input, UnityAction<Color> complete, UnityAction error)
    {
        string[] rgbColors = input.Split(", ");
        if (rgbColors.Length != 3)
        {
            error?.Invoke();
            return;
        }

        // Each channel is read as a float and clamped to 0–255. So "300, 12.6, -5" gives (255, 13,
        // 0) and still succeeds.
        bool canParseR = TryParseStringToByte(rgbColors[0], out byte r);
        bool canParseG = TryParseStringToByte(rgbColors[1], out byte g);
        bool canParseB = TryParseStringToByte(rgbColors[2], out byte b);

        if (canParseR && canParseG && canParseB) {
            // Alpha is fixed at 255, so the resulting colour is always opaque.
            Color color = new Color32(r, g, b, 255);
            complete?.Invoke(color);
        } else {
            error?.Invoke();
        }
    }

    /// <summary>
    /// ColorCode -> Color 타입 체크
    /// </summary>
    public void CheckHexColor(string hex, UnityAction<Color> complete, UnityAction error)
    {
        try {
            // Only the first six characters are read, as RRGGBB; "FF8000" gives (255, 128, 0). A
            // leading # or fewer than six characters throws, and the catch routes that to error.
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            Color color = new Color32(r, g, b, 255);

            complete?.Invoke(color);
        } catch {
            Debug.Log(error);
            error?.Invoke();
        }
    }
    
    /// <summary>
    /// 입력 값 체크
    /// </summary>
    public void CheckByte(string input, UnityAction<byte> complete, UnityAction error)
    {
        // This uses the same clamp as the colour channels, so "999" passes as 255 and only
        // non-numeric text fails.
        if (TryParseStringToByte(input, out byte value))
        {
            complete?.Invoke(value);
        }
        else
        {
            error?.Invoke();
        }
    }

    private bool TryParseStringToByte(string s, out byte b)
    {
        // On a failed parse f is 0, so b is 0 and the method returns false. Callers must check the
        // result rather than b.
        bool result = float.TryParse(s, out float f);
        b = (byte)Mathf.RoundToInt(Mathf.Clamp(f, 0, 255));
        return result;
    }

    #endregion // BYTE

    #region ANIMATION

    /// <summary>
    /// 이징 설정 값 체크
    /// </summary>
    public void Check(AnimEaseType type, UnityAction<AnimEaseType> complete, UnityAction error)
    {
        complete?.Invoke(type);
    }

    /// <summary>
    /// 에셋 생성 또는 삭제 시 사용할 이징 효과
    /// </summary>
    public void Check(AnimType type, UnityAction<AnimType> complete, UnityAction error)
    {
        complete?.Invoke(type);
    }

    /// <summary>
    /// 방향에 따른 이징 설정
    /// </summary>
    public void Check(AnimDirection dir, UnityAction<AnimDirection> complete, UnityAction error)
    {
        complete?.Invoke(dir);
    }

    #endregion // ANIMATION

    public void Check(string text, UnityAction<string> complete, UnityAction error)
    {
        complete?.Invoke(text);
    }

    public void Check(bool isToggleOn, UnityAction<bool> complete, UnityAction error)
    {
        complete?.Invoke(isToggleOn);
    }
}
