/*
 * Represents one message of a text-based UDP protocol in both directions: it parses a received
 * datagram into a client ID, a message number and data pieces, or builds an outgoing one by
 * splitting data into pieces of at most MAX_DATA_SIZE characters. Outgoing data is encoded whole
 * with GetFullEncodedMessage or piece by piece with GetEncodedMessageFragment, while confirmations
 * carry the message number and, for fragments, the fragment number and count. A sender removes
 * confirmed pieces until IsCompletelySent holds and spaces retries with NeedsResending and
 * DelayResending. A receiving instance can gather pieces with ReceivedNewFragment, and
 * IsCompletelyReceived compares the stored count with the announced one.
 */
using System;
using System.Collections.Generic;
using System.Text;


public class MessageUDP   // Datagramm ( IP.UDP Packet)
{
    public enum EMessageType
    {
        Sending = 0,
        Confirming = 1,
        Error = 2
    }

    /// <summary>
    /// Read only by the splitting constructor; field initializers run before the constructor body,
    /// so changing this value afterwards does not re-split an existing message.
    /// </summary>
    public Int32 MAX_DATA_SIZE = 500;

    /// <summary>
    /// Number of DelayResending calls so far; it drives the linear growth of the retry delay.
    /// </summary>
    protected Int32 m_nSentTimes = 0;
    /// <summary>
    /// Starts at construction time, so a new valid message reports NeedsResending as true
    /// immediately.
    /// </summary>
    protected DateTime m_nextResendTime = DateTime.UtcNow;
    protected EMessageType m_eMessageType = EMessageType.Error;
    /// <summary>
    /// Fragment number from a parsed or built fragment header; stays 0 when the message has no such
    /// header.
    /// </summary>
    protected Int32 m_nFragmentConfirmed = 0;
	protected Int32 m_nFragmentsCount = 0;
    protected String m_strUniqueClientID = String.Empty;
    protected Int32 m_nMessageNumber = -1;
    /// <summary>
    /// Pieces keyed by 1-based fragment number; a sender removes keys as they are confirmed, and a
    /// receiver adds keys as they arrive.
    /// </summary>
    protected Dictionary<Int32, String> m_allDataFragments = new Dictionary<Int32, String>();


    #region Constructors

    /// <summary>
    /// Parses 'clientID|M&lt;num&gt;|data',
    /// 'clientID|M&lt;num&gt;-&lt;frag&gt;/&lt;count&gt;|data', 'clientID|R&lt;num&gt;' or
    /// 'clientID|R&lt;num&gt;-&lt;frag&gt;/&lt;count&gt;'; malformed input sets MessageType to
    /// Error rather than throwing, but a null string throws.
    /// </summary>
    public MessageUDP(String strEncodedMsg)
    {
        // Find first splitter
        Int32 nSeparator1Position = strEncodedMsg.IndexOf('|');
        // -1 means there is no '|' at all, and 0 means the client ID is empty; both are rejected.
        if (nSeparator1Position < 1)
        {
            m_eMessageType = EMessageType.Error;
            return;
        }
        m_strUniqueClientID = strEncodedMsg.Substring(0, nSeparator1Position);
        String strMessage = strEncodedMsg.Substring(nSeparator1Position + 1);

        // Decode orders
        if (strMessage.Length < 2)
        {
            m_eMessageType = EMessageType.Error;
            return;
        }
        switch(strMessage[0])
        {
            case 'M':
            {
                Int32 nSeparator2Position = strMessage.IndexOf('|');
                // Only the first '|' after the header is used, so the data part may itself contain
                // '|' characters; position 0 cannot occur here because index 0 holds 'M'.
                if (nSeparator2Position < 1)
                {
                    m_eMessageType = EMessageType.Error;
                    return;
                }
                String strMessageNumber = strMessage.Substring(1, nSeparator2Position - 1);
                String strMessageData = strMessage.Substring(nSeparator2Position + 1);
                Int32 nDashPos = strMessageNumber.IndexOf('-');
                // Without '-' the message is a single piece: it is stored as fragment 1 and the
                // count becomes 1, even when the number fails to parse and the type is Error.
                if (nDashPos == -1)
                {
                    String strMessageID = strMessageNumber;
                    m_eMessageType = Int32.TryParse(strMessageID, out m_nMessageNumber) ? EMessageType.Sending : EMessageType.Error;
                    m_allDataFragments.Add(++m_nFragmentsCount, strMessageData);
                }
                else
                {
                    Int32 nSlashPos = strMessageNumber.IndexOf('/');
                    // The '/' must follow the '-'; for example, 'M7-2/3' gives message 7, fragment
                    // 2 of 3.
                    if (nSlashPos == -1 || nSlashPos < nDashPos)
                    {
                        m_eMessageType = EMessageType.Error;
                        return;
                    }
                    String strMessageID = strMessageNumber.Substring(0, nDashPos);
                    String strFragmentID = strMessageNumber.Substring(nDashPos + 1, nSlashPos - nDashPos - 1);
                    String strNumFragments = strMessageNumber.Substring(nSlashPos + 1);
                    Boolean bMessageID = Int32.TryParse(strMessageID, out m_nMessageNumber);
                    Boolean bFragmentID = Int32.TryParse(strFragmentID, out m_nFragmentConfirmed);
                    Boolean bNumFragments = Int32.TryParse(strNumFragments, out m_nFragmentsCount);
                    // A fragment number outside 1..count, such as '7-4/3' or '7-0/3', is rejected.
                    if (!(bMessageID && bFragmentID && bNumFragments) || m_nFragmentConfirmed < 1 || m_nFragmentConfirmed > m_nFragmentsCount)
                    {
                        m_eMessageType= EMessageType.Error;
                        return;
                    }
                    m_eMessageType = EMessageType.Sending;
                    // Only the piece carried by this datagram is stored, so IsCompletelyReceived
                    // stays false until the others are added.
                    m_allDataFragments.Add(m_nFragmentConfirmed, strMessageData);
                }
            }
            break;

            case 'R':
            {
                String strMessageNumber = strMessage.Substring(1);
                Int32 nDashPos = strMessageNumber.IndexOf('-');
                if (nDashPos == -1)
                {
                    String strMessageID = strMessageNumber;
                    m_eMessageType = Int32.TryParse(strMessageID, out m_nMessageNumber) ? EMessageType.Confirming : EMessageType.Error;
                }
                else
                {
                    Int32 nSlashPos = strMessageNumber.IndexOf('/');
                    if (nSlashPos == -1 || nSlashPos < nDashPos)
                    {
                        m_eMessageType = EMessageType.Error;
                        return;
                    }
                    String strMessageID = strMessageNumber.Substring(0, nDashPos);
                    String strFragmentID = strMessageNumber.Substring(nDashPos + 1, nSlashPos - nDashPos - 1);
                    String strNumFragments = strMessageNumber.Substring(nSlashPos + 1);
                    Boolean bMessageID = Int32.TryParse(strMessageID, out m_nMessageNumber);
                    Boolean bFragmentID = Int32.TryParse(strFragmentID, out m_nFragmentConfirmed);
                    Boolean bNumFragments = Int32.TryParse(strNumFragments, out m_nFragmentsCount);
                    // Unlike the 'M' branch, this branch does not range-check the fragment number
                    // against the count.
                    m_eMessageType = (bMessageID && bFragmentID && bNumFragments) ? EMessageType.Confirming : EMessageType.Error;
                }
            }
            break;

            default:
            // Unknown message
            m_eMessageType = EMessageType.Error;
            return;
        }
   }

    /// <summary>
    /// Builds a confirmation for an unfragmented message; with no pieces stored, its FragmentsCount
    /// is 0 and it encodes as 'clientID|R&lt;num&gt;'.
    /// </summary>
    public MessageUDP(String strUniqueClientID, Int32 nMessage)
    {
        m_eMessageType = EMessageType.Confirming;
        m_strUniqueClientID = strUniqueClientID;
        m_nMessageNumber = nMessage;
    }

    /// <summary>
    /// Builds a confirmation of one fragment; it gets the '-frag/count' suffix only when
    /// nFragmentsCount is above 1.
    /// </summary>
    public MessageUDP(String strUniqueClientID, Int32 nMessage, Int32 nFragmentConfirmed, Int32 nFragmentsCount)
    {
        m_eMessageType = EMessageType.Confirming;
        m_strUniqueClientID = strUniqueClientID;
        m_nMessageNumber = nMessage;
        m_nFragmentConfirmed = nFragmentConfirmed;
        m_nFragmentsCount = nFragmentsCount;
    }

    /// <summary>
    /// Splits strData into pieces keyed from 1; for example, 1200 characters give pieces of 500,
    /// 500 and 200 under keys 1, 2 and 3. Because of the do-while, an empty string still stores one
    /// empty piece as fragment 1.
    /// </summary>
    public MessageUDP(String strUniqueClientID, Int32 nMessage, String strData)
    {
        m_eMessageType = EMessageType.Sending;
        m_strUniqueClientID = strUniqueClientID;
        m_nMessageNumber = nMessage;

        // Fragment data
        String strRemainingData = strData;
        do
        {
            String strDataPart = strRemainingData.Substring(0, Math.Min(strRemainingData.Length, MAX_DATA_SIZE));
            strRemainingData = strRemainingData.Substring(strDataPart.Length);
            m_allDataFragments.Add(++m_nFragmentsCount, strDataPart);
        }
        while (strRemainingData.Length > 0);
    }
    #endregion

    #region Properties

    /// <summary>
    /// A message of type Error never needs resending; any other message needs it once the scheduled
    /// time has passed.
    /// </summary>
    public Boolean NeedsResending()
    {
        if (!IsValid())
        {
            return false;
        }
        return DateTime.UtcNow >= m_nextResendTime;
    }

    /// <summary>
    /// Linear backoff: the n-th call schedules the next send multiplier × n seconds from now, so a
    /// multiplier of 2 gives waits of 2, 4 and 6 seconds. Fragmented and unfragmented data use
    /// different multiplier constants.
    /// </summary>
    public void DelayResending()
    {
        m_nSentTimes++;
        Single fMultiplier = IsDataFragmented() ?
            Global.Consts.ActionServer.UDPResendMultiplierForFragmentedMessages :
            Global.Consts.ActionServer.UDPResendMultiplierForSmallMessages;
        m_nextResendTime = DateTime.UtcNow + TimeSpan.FromSeconds(fMultiplier * m_nSentTimes);
    }

    public EMessageType MessageType
    {
        get { return m_eMessageType; }
    }
    public String UniqueClientID
    {
        get { return m_strUniqueClientID; }
    }
    public Int32 MessageNumber
    {
        get { return m_nMessageNumber; }
    }
    public String Data
    {
        get
        {
            // Check if it is fragmented
            if (IsDataFragmented())
            {
                StringBuilder strbComplete = new StringBuilder();

                List<Int32> allFragmentIDs = new List<Int32>(m_allDataFragments.Keys);
                allFragmentIDs.Sort();
                foreach (Int32 nFragment in allFragmentIDs)
                {
                    if (nFragment >= 1 && nFragment <= m_nFragmentsCount)
                    {
                        strbComplete.Append(m_allDataFragments[nFragment]);
                    }
                }
                return strbComplete.ToString();
            }
            // For unfragmented data the lookup throws KeyNotFoundException when key 1 is absent,
            // as on a confirmation message.
            return m_allDataFragments[1];   // Just return the first (it can be the only one and we know we have data here)
        }
    }
    /// <summary>
    /// When a fragment number arrives twice, the first copy is kept.
    /// </summary>
    public void ReceivedNewFragment(Int32 nFragment, String strFragment)
    {
        if (!m_allDataFragments.ContainsKey(nFragment))
        {
            m_allDataFragments.Add(nFragment, strFragment);
        }
    }
    /// <summary>
    /// Returns the dictionary's live key view, not a copy; removing fragments while enumerating it
    /// throws InvalidOperationException.
    /// </summary>
    public Dictionary<Int32, String>.KeyCollection AllFragmentIDs()
    {
        return m_allDataFragments.Keys;
    }
    /// <summary>
    /// Once every key is removed, IsCompletelySent becomes true; the removed text also disappears
    /// from Data.
    /// </summary>
    public void RemoveFragmentAfterConfirmation(Int32 nFragment)
    {
        m_allDataFragments.Remove(nFragment);
    }

    public Int32 FragmentConfirmed
    {
        get { return m_nFragmentConfirmed; }
    }
    public Int32 FragmentsCount
    {
        get { return m_nFragmentsCount; }
    }

    #endregion

    #region Methods

    public Boolean IsValid()
    {
        return (m_eMessageType != EMessageType.Error);
    }

    /// <summary>
    /// A valid confirmation counts as complete; a data message is complete when the number of
    /// stored pieces equals the announced count, for example 3 of 3.
    /// </summary>
    public Boolean IsCompletelyReceived()
    {
        return IsValid() && (m_eMessageType != EMessageType.Sending || m_allDataFragments.Count == FragmentsCount);
    }

    /// <summary>
    /// True for unfragmented data or non-data messages, and for fragmented data once every piece
    /// has been removed after confirmation.
    /// </summary>
    public Boolean IsCompletelySent()
    {
        return !IsDataFragmented() || m_eMessageType != EMessageType.Sending || m_allDataFragments.Count == 0;
    }

    /// <summary>
    /// A count of 1, including a parsed '-1/1' header, is treated as unfragmented.
    /// </summary>
    public bool IsDataFragmented()
    {
        return (m_nFragmentsCount > 1);
    }

    public String GetFullEncodedMessage()
    {
        switch(m_eMessageType)
        {
            case EMessageType.Sending:
                {
                    // Sends the whole reassembled text with no fragment header, whatever its
                    // length.
                    return m_strUniqueClientID + "|M" + m_nMessageNumber.ToString() + "|" + Data;
                }

            case EMessageType.Confirming:
                {
                    if (IsDataFragmented())
                    {
                        return m_strUniqueClientID + "|R" + m_nMessageNumber.ToString() + "-" + m_nFragmentConfirmed.ToString() + "/" + m_nFragmentsCount.ToString();
                    }
                    return m_strUniqueClientID + "|R" + m_nMessageNumber.ToString();
                }

            default:
                // Messages of type Error encode as an empty string.
                return String.Empty;
        }
    }
    
    /// <summary>
    /// Returns an empty string for an unknown or already removed fragment, which cannot be told
    /// apart from an empty stored piece.
    /// </summary>
    public string GetMessageFragmentData(Int32 nFragment)
    {
        if (!m_allDataFragments.ContainsKey(nFragment))
        {
            return String.Empty;
        }
        return m_allDataFragments[nFragment];
    }

    public String GetEncodedMessageFragment(Int32 nFragment)
    {
        if (!m_allDataFragments.ContainsKey(nFragment))
        {
            return String.Empty;
        }
        // For example, client 'abc', message 7, fragment 2 of 3 encodes as 'abc|M7-2/3|' followed
        // by that piece, which is the form the parsing constructor reads back.
        return m_strUniqueClientID + "|M" + m_nMessageNumber.ToString() + "-" + nFragment.ToString()
             + "/" + this.FragmentsCount.ToString() + "|" + m_allDataFragments[nFragment];
    }

    #endregion
}
