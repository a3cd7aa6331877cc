/*
 * On Load the tagged entry of m_dictSaveData is read back from hex, and a missing or unparsable
 * entry leaves the default; on Save the tag and the hex of the raw value are appended to
 * m_strSave.
 */
using System;


/// <summary>
/// Fixed-point values are saved as their raw integer, so they load back exactly on any machine.
/// </summary>
public partial class SharedStateManager
{
    protected void ProcessFixedPointVariable(ref FixedPoint rfFixedPoint, string strTag, FixedPoint fDefaultValue, EOperation eOperation)
    {
        switch (eOperation)
        {
            case EOperation.Load:
                try
                {
                    if (m_dictSaveData.ContainsKey(strTag))
                    {
                        rfFixedPoint = new FixedPoint(int.Parse(Global.Helper.ConvertHexToString(m_dictSaveData[strTag])), true);
                    }
                    else
                    {
                        rfFixedPoint = fDefaultValue;
                    }
                }
                catch (Exception /*ex*/)
                {
                    rfFixedPoint = fDefaultValue;
                }
            break;

            case EOperation.Save:
                // The marker goes only between entries, so m_strSave never starts with one.
                m_strSave += m_strSave != string.Empty ? m_strMarker : string.Empty;
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(rfFixedPoint.m_nRawValue.ToString());
            break;
        }
    }
}
