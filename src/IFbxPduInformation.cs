namespace torneTec.FbxCtrConfiguration
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Interface description for IFbxPduInformation.
    /// This interface handles additional information about pdu's.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [GuidAttribute("70E48175-FD00-4eb4-A984-4360B090F440")]
    [ComVisible(true)]
    public interface IFbxPduInformation
    {
        /// <summary>
        /// Gets the update bit position for a given message.
        /// </summary>
        /// <param name="strSlotId">Slot id.</param>
        /// <param name="strOffset">Offset.</param>
        /// <param name="strRepetition">Repetition.</param>
        /// <param name="strChannel">Channel name.</param>
        /// <returns>-1: No update bit position, otherwise a value is returned.</returns>
        string GetUpdateBitPosition(string strSlotId, string strOffset, string strRepetition, string strChannel);
    }
}
