namespace torneTec.FbxCtrConfiguration
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// This Interface describes the methods that must be provided by each
    /// existing fibex implementation.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [GuidAttribute("09AF3C93-8D87-4d98-AF83-2389BCDBE707")]
    [ComVisible(true)]
    public interface IFbxCtrConfiguration
    {
        /// <summary>
        /// This function returns a specific parameter value for a fibex parameter Id.
        /// Attention: The fibex Id must not be given as it is literally defined in
        /// the FIBEX defintion file. For example the parameter CAN-BIT-COUNT-PER-BIT
        /// must be given CanBitCountPerBit.
        /// </summary>
        /// <param name="strConfigName">The parameter Id to read its value.</param>
        /// <returns>The readed value.</returns>
        string GetConfigValue(string strConfigName);

        /// <summary>
        /// This function loads a specific fibex file.
        /// </summary>
        /// <param name="strFbxFileName">Name of the fibex file, to be open.</param>
        /// <returns>The resulted error string. If no error occured, an empty string will be returned.</returns>
        string LoadFibexFile(string strFbxFileName);

        /// <summary>
        /// This function gets name of the selected ECU.
        /// </summary>
        /// <returns>ECU name.</returns>
        string GetSelectedControllerName();

        /// <summary>
        /// This function gets name of the selected FlexRay cluster.
        /// </summary>
        /// <returns>FlexRay cluster name.</returns>
        string GetSelectedClusterName();

        /// <summary>
        /// This function determine the ECU Tx initial command name, for a given initial command slot Id.
        /// </summary>
        /// <param name="strInitialCmdSlotId">Initial command slot Id.</param>
        /// <returns>Ecu name by given initial command slot Id.</returns>
        string GetEcuNameByTransmissionSlotId(string strInitialCmdSlotId);

        /// <summary>
        /// This function imports the cluster with the given cluster name.
        /// </summary>
        /// <param name="strClusterName">Name of the cluster to be loaded.</param>
        /// <returns>Empty string if OK otherwise an error message is returned.</returns>
        string SetClusterId(string strClusterName);

        /// <summary>
        /// This function sets a certain ECU. This ECU has to be a member of the
        /// previous selected FlexRay cluster. The first controller of this ECU is selected.
        /// </summary>
        /// <param name="strEcuNameId">Id of the ECU to be set.</param>
        /// <returns>Empty string if OK otherwise an error message is returned.</returns>
        string SetEcuId(string strEcuNameId);

        /// <summary>
        /// This function gives the buffer configuration for a determined buffer index.
        /// The Ecu must be selected before through the SetEcuId function.
        /// </summary>
        /// <param name="iBufferIndex">The buffer index.</param>
        /// <param name="strSlotId">Holds the determined buffer SlotId.</param>
        /// <param name="strOffset">Holds the determined buffer Offset.</param>
        /// <param name="strRepetition">Holds the determined buffer Repetition.</param>
        /// <param name="strChannel">Holds the determined buffer Channel.</param>
        /// <param name="strMaxBufferLength">Holds the determined buffer MaxBufferLength.</param>
        /// <returns>0: no buffer found. 1: success.</returns>
        int GetPoolBufferConfiguration(int iBufferIndex, out string strSlotId, out string strOffset, out string strRepetition, out string strChannel, out string strMaxBufferLength);

        /// <summary>
        /// Gets the next pending importer message.
        /// </summary>
        /// <returns>Importer message or empty string.</returns>
        string GetNextImporterMessage();
    }
}
