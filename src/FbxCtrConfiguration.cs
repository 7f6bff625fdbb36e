namespace torneTec.FbxCtrConfiguration
{
    using System.Xml;

    using torneTec.Common.BusData.Importer.Interfaces;
    using torneTec.Common.BusData.Importer;
    using torneTec.FbxCtrConfiguration.Properties;
    using System.Runtime.InteropServices;

    /// <summary>
    /// base implementation of the neccessary data to enable and configure the FlexRay8COM and
    /// FlexRay16COM cards.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FbxCtrConfiguration :
        IFbxCtrConfiguration,
        IFbxPduInformation
    {
        #region Private data

        /// <summary>
        /// loaded FIBEX file
        /// </summary>
        private XmlDocument m_fibexFile;

        /// <summary>
        /// SetClusterId selects this node. GetConfigValue falls back to it when the controller
        /// holds no value.
        /// </summary>
        private XmlNode m_flexrayCluster;

        /// <summary>
        /// SetEcuId selects this node, and its fx:INPUTS entries form the pool buffers.
        /// </summary>
        private XmlNode m_masterEcu;

        /// <summary>
        /// This is the first fx:CONTROLLER under m_masterEcu, and GetConfigValue searches it first.
        /// </summary>
        private XmlNode m_masterController;

        /// <summary>
        /// This is the channel named by the cluster's first channel reference, and all slot lookups
        /// are limited to it.
        /// </summary>
        private XmlNode m_flexrayChannel;

        private string m_channelReference;

        /// <summary>
        /// Only a successful LoadFibexFile sets this, and nothing resets it, so it stays true after
        /// a later failed load.
        /// </summary>
        private bool m_initialized;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FbxCtrConfiguration" /> class.
        /// </summary>
        public FbxCtrConfiguration()
        {
            // All state starts empty. LoadFibexFile, SetClusterId and SetEcuId fill it in that
            // order.
            m_fibexFile = null;
            m_flexrayCluster = null;
            m_channelReference = "";
            m_masterEcu = null;
            m_masterController = null;
            m_flexrayChannel = null;
            m_initialized = false;
        }

        /// <summary>
        /// Get the importer messages text
        /// </summary>
        public string GetNextImporterMessage()
        {
            // This implementation produces no importer messages, so the result is always empty.
            return "";
        }

        private string GetFrameRefId(XmlNode rootNode)
        {
            // The first fx:FRAME-REF in depth-first order under rootNode gives its ID-REF as the
            // frame id, or "" when none is found.
            XmlNode NodeId = FindSubnodeByNodeName(rootNode, "fx:FRAME-REF");
            if (NodeId != null)
            {
                foreach (XmlAttribute attr in NodeId.Attributes)
                {
                    if (attr.Name.Equals("ID-REF")) return attr.Value;
                }
            }
            return "";
        }
        
        private XmlNode GetSlotTriggeringInfoBySlotReference(XmlNode rootNode, string strSlotReference)
        {
            // Only direct children of the first fx:FRAME-TRIGGERINGS node are compared, by their
            // ID attribute, exactly and case-sensitively.
            XmlNode TriggerNode = FindSubnodeByNodeName(rootNode, "fx:FRAME-TRIGGERINGS");
            if (TriggerNode != null && TriggerNode.HasChildNodes)
            {
                foreach (XmlNode node in TriggerNode)
                {
                    if (0 < node.Attributes.Count)
                    {
                        foreach (XmlAttribute attr in node.Attributes)
                        {
                            if (attr.Name.Equals("ID") && attr.Value.Equals(strSlotReference))
                            {
                                return node;
                            }
                        }
                    }
                }
            }
            return null;
        }
        
        private string GetFlxConfigValue(XmlNode valueNode)
        {
            string strValue = "";
            string strPrefix = "flexray:";
            // A null node or one without children gives "". Only the first child is read.
            if (valueNode != null && valueNode.HasChildNodes)
            {
                // An element as first child carries an enumerated value as its tag name. Example:
                // a node holding <flexray:STARTUP-SYNC/> yields "STARTUP-SYNC", while a node
                // holding the text "5" yields "5".
                if (valueNode.FirstChild.NodeType == XmlNodeType.Element)
                {
                    strValue = valueNode.FirstChild.Name;
                    if (strValue.StartsWith(strPrefix))
                    {
                        // The 8-character "flexray:" prefix is cut off. Other prefixes are kept.
                        strValue = strValue.Substring(strPrefix.Length, strValue.Length - strPrefix.Length);
                    }
                    return strValue;
                }
                strValue = valueNode.FirstChild.Value;
                return strValue;
            }
            
            return "";
        }

        private XmlNode FindEcuById(XmlDocument fibexFile, string strEcuId)
        {
            // GetElementsByTagName matches the qualified name, so ECU elements must carry the "fx"
            // prefix. Another prefix bound to the same namespace finds nothing.
            XmlNodeList FoundNodes = fibexFile.GetElementsByTagName("fx:ECU");

            foreach (XmlNode foundNode in FoundNodes)
            {
                if (foundNode.Attributes != null)
                {
                    foreach (XmlAttribute attr in foundNode.Attributes)
                    {
                        if (attr.Name.Equals("ID") && attr.Value.Equals(strEcuId))
                        {
                            return foundNode;
                        }
                    }
                }
            }
            return null;
        }

        private XmlNode FindEcuByFrameTriggeringReference(XmlDocument fibexFile, string frameTriggeringReference)
        {
            // ECUs are tried in document order, and the first whose fx:OUTPUTS references the
            // triggering is returned. A triggering sent by two ECUs therefore yields the earlier
            // one.
            XmlNodeList FoundNodes = fibexFile.GetElementsByTagName("fx:ECU");

            foreach (XmlNode foundNode in FoundNodes)
            {   //
                // for all ECUs 
                //
                XmlNode OutputsNode = this.FindSubnodeByNodeName(foundNode, "fx:OUTPUTS");
                if (OutputsNode != null)
                {
                    foreach (XmlNode foundFrameTriggeringRefNode in OutputsNode)
                    {   //
                        // for all output entries
                        // 
                        XmlNode FrameTriggeringRefNode = FindSubnodeByNodeName(foundFrameTriggeringRefNode, "fx:FRAME-TRIGGERING-REF");
                        if (FrameTriggeringRefNode != null && 0 < FrameTriggeringRefNode.Attributes.Count)
                        {
                            foreach (XmlAttribute attr in FrameTriggeringRefNode.Attributes)
                            {
                                if (attr.Name.Equals("ID-REF") && attr.Value.Equals(frameTriggeringReference))
                                {   // found !
                                    return foundNode;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        
        private string GetFrameTriggeringReferenceBySlotId(XmlNode rootNode, string slotId)
        {
            // This returns the ID of the first triggering whose SLOT-ID text equals slotId
            // exactly. Base cycle and repetition are not compared, and "07" does not match "7".
            XmlNode TriggerNode = FindSubnodeByNodeName(rootNode, "fx:FRAME-TRIGGERINGS");
            if (TriggerNode != null && TriggerNode.HasChildNodes)
            {
                foreach (XmlNode tNode in TriggerNode)
                {
                    XmlNode SlotIdNode = FindSubnodeByNodeName(tNode, "fx:SLOT-ID");
                    if (SlotIdNode.HasChildNodes && slotId == SlotIdNode.FirstChild.Value)
                    {
                        if (0 < tNode.Attributes.Count)
                        {
                            foreach (XmlAttribute attr in tNode.Attributes)
                            {
                                if (attr.Name.Equals("ID"))
                                {
                                    return attr.Value;
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }
        
        private XmlNode GetFrameTriggeringNodeBySlotId(XmlNode rootNode, string slotId, string baseCycle = null, string cycleRepetition = null)
        {
            // A null baseCycle or cycleRepetition turns that filter off. The SLOT-ID node is
            // returned, not the triggering, and GetUpdateBitPosition searches from its parent.
            XmlNode TriggerNode = FindSubnodeByNodeName(rootNode, "fx:FRAME-TRIGGERINGS");
            if (TriggerNode != null && TriggerNode.HasChildNodes)
            {
                foreach (XmlNode tNode in TriggerNode)
                {
                    XmlNode SlotIdNode = FindSubnodeByNodeName(tNode, "fx:SLOT-ID");
                    if (SlotIdNode.HasChildNodes && slotId == SlotIdNode.FirstChild.Value
                        && (baseCycle == null || baseCycle == GetFlxConfigValue(FindSubnodeByNodeName(tNode, "fx:BASE-CYCLE")))
                        && (cycleRepetition == null || cycleRepetition == GetFlxConfigValue(FindSubnodeByNodeName(tNode, "fx:CYCLE-REPETITION"))))
                    {
                        return SlotIdNode;
                    }
                }
            }
            return null;
        }

        private XmlNode FindSubnodeByNodeName(XmlNode rootNode, string nodeNameToFind)
        {
            XmlNode foundNode;
            // This is a preorder depth-first search: rootNode is tested first, then each child
            // subtree in turn, so the first match in document order wins. Names compare exactly
            // and include the prefix, as in "fx:SLOT-ID". A null root gives null.
            if (rootNode != null)
            {
                if (rootNode.Name.Equals(nodeNameToFind))
                {
                    return rootNode;
                }
                else
                {
                    if (rootNode.HasChildNodes)
                    {
                        foreach (XmlNode childNode in rootNode.ChildNodes)
                        {
                            foundNode = this.FindSubnodeByNodeName(childNode, nodeNameToFind);
                            if (foundNode != null)
                            {
                                return foundNode;
                            }
                        }
                    }
                }
            }
            return null;
        }
       
        private string GetChannelReference(XmlNode clusterNode)
        {
            // Only the first CHANNEL-REFS in the cluster subtree and only its first ID-REF are
            // used, so a cluster with two channels is reduced to the first referenced channel.
            XmlNode channelRefNode = FindSubnodeByNodeName(clusterNode, "fx:CHANNEL-REFS");
            if (channelRefNode != null && (channelRefNode.HasChildNodes))
            {   //
                // "channelRefNode" is the channel reference node, now we have to find the "channel node" within
                // the channel ref node
                //
                foreach (XmlNode refNode in channelRefNode.ChildNodes)
                {
                    foreach (XmlAttribute attr in refNode.Attributes)
                    {
                        if (attr.Name.Equals("ID-REF"))
                        {
                            return attr.Value;
                        }
                    }
                }
            }
            return "";
        }
        
        /// <summary>
        /// older variant of GetChannelReference() that only looks within the
        /// immediate child nodes of the cluster node.
        /// </summary>
        /// <param name="clusterNode"></param>
        /// <returns></returns>
        private string GetChannelReferenceOld(XmlNode clusterNode)
        {
            if (clusterNode.HasChildNodes)
            {
                foreach (XmlNode child in clusterNode.ChildNodes)
                {
                    if (child.Name.Equals("fx:CHANNEL-REFS") && child.HasChildNodes)
                    {
                        foreach (XmlNode refNode in child.ChildNodes)
                        {
                            foreach (XmlAttribute attr in refNode.Attributes)
                            {
                                if (attr.Name.Equals("ID-REF"))
                                {
                                    return attr.Value;
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }

        private XmlNode FindFbxElementEntry(XmlDocument fibexFile, string strElementName, string strElementType)
        {
            // This looks up by qualified tag name and ID attribute and returns the first match in
            // document order.
            XmlNodeList FoundNodes = fibexFile.GetElementsByTagName(strElementType);

            foreach (XmlNode foundNode in FoundNodes)
            {
                if(foundNode.Attributes != null)
                {
                    foreach (XmlAttribute attr in foundNode.Attributes)
                    {
                        if (attr.Name.Equals("ID") && attr.Value.Equals(strElementName))
                        {
                            return foundNode;
                        }
                    }
                }
            }
            return null;
        }

        #region IFbxCtrConfiguration Members

        //-------------------------------------------------------------------------
        /// <summary>
        /// gets the configuration values for the selected pool buffer
        /// </summary>
        /// <param name="iBufferIndex">index within the pool buffer: 0 .. N</param>
        /// <param name="strSlotId">a flexray frame identifier: 1 - 2047</param>
        /// <param name="strOffset">a flexray offset definition</param>
        /// <param name="strRepetition">a flexray repetition definition</param>
        /// <param name="strChannel">A or B</param>        
        /// <param name="strMaxBufferLength">in bytes</param>        
        /// <returns>1 .. N (OK) , 0(function failed, might mean "no data available")</returns>
        public int GetPoolBufferConfiguration(int    iBufferIndex, 
                                              out string strSlotId,
                                              out string strOffset, 
                                              out string strRepetition, 
                                              out string strChannel, 
                                              out string strMaxBufferLength)
        {
            strSlotId = "";
            strOffset = "";
            strRepetition = "";
            strChannel = "";
            strMaxBufferLength = "";
            //
            // assumption: there is only one input channel
            //             and the "pool buffer" are the output channel for these "input channels" 
            //
            XmlNode inputsNode = FindSubnodeByNodeName(m_masterEcu, "fx:INPUTS");
            if (inputsNode != null)
            {
                // Each child of fx:INPUTS is one pool buffer, counted from 0.
                if (inputsNode.ChildNodes.Count > iBufferIndex)
                {   // 
                    // use specified ICS in buffer
                    //
                    XmlNode ecuChildNode = inputsNode.ChildNodes[iBufferIndex];
                    XmlNode frameTriggeringRefNode = FindSubnodeByNodeName(ecuChildNode, "fx:FRAME-TRIGGERING-REF");
                    if (frameTriggeringRefNode != null && 0 < frameTriggeringRefNode.Attributes.Count)
                    {
                        foreach (XmlAttribute attr in frameTriggeringRefNode.Attributes)
                        {
                            if (attr.Name.Equals("ID-REF"))
                            {   // find slot triggering info
                                // The referenced triggering is searched only in the selected
                                // channel, so an input triggered on another channel returns 0.
                                XmlNode SlotTriggeringNode = GetSlotTriggeringInfoBySlotReference(m_flexrayChannel, attr.Value);
                                if (SlotTriggeringNode != null)
                                {
                                    // get slotid
                                    XmlNode slotIdConfigValueNode = FindSubnodeByNodeName(SlotTriggeringNode, "fx:SLOT-ID");
                                    strSlotId = GetFlxConfigValue(slotIdConfigValueNode);
                                    // get offset
                                    XmlNode offsetConfigValueNode = FindSubnodeByNodeName(SlotTriggeringNode, "fx:BASE-CYCLE");
                                    strOffset = GetFlxConfigValue(offsetConfigValueNode);
                                    // get repetition
                                    XmlNode repetitionConfigValueNode = FindSubnodeByNodeName(SlotTriggeringNode, "fx:CYCLE-REPETITION");
                                    strRepetition = GetFlxConfigValue(repetitionConfigValueNode);
                                    // get channel name
                                    XmlNode channelConfigValueNode = FindSubnodeByNodeName(m_flexrayChannel, "flexray:FLEXRAY-CHANNEL-NAME");
                                    strChannel = GetFlxConfigValue(channelConfigValueNode);
                                    //
                                    // find adequate frame node and get buffer length
                                    //
                                    string FrameRef = GetFrameRefId(SlotTriggeringNode);
                                    // A missing frame reference, frame or byte length leaves
                                    // strMaxBufferLength empty, and the method still returns 1.
                                    if ("" != FrameRef)
                                    {
                                        XmlNode FrameNode = FindFbxElementEntry(m_fibexFile, FrameRef, "fx:FRAME");
                                        if (FrameNode != null)
                                        {
                                            FrameNode = FindSubnodeByNodeName(FrameNode, "fx:BYTE-LENGTH");
                                            if (FrameNode != null)
                                            {
                                                strMaxBufferLength = GetFlxConfigValue(FrameNode);
                                            }
                                        }
                                    }
                                    // Success is reported as 1 once the triggering is found,
                                    // whatever values were filled.
                                    return 1;
                                }
                            }
                        }
                    }
                }
            }
            return 0;
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// Get a single configuration value    
        /// </summary>
        /// <param name="strConfigName">a flexray configration entitiy. Allowed are:
        ///  "FLEXRAY-MAX-PAYLOAD-SEGMENT-UNUSED-IN-STATIC-SEGMENT",
        ///  "FLEXRAY-MAX-NUMBER-OF-STATIC-FRAMES",
        ///  "FLEXRAY-MAX-NUMBER-OF-DYNAMIC-FRAMES",
        ///  "FLEXRAY-BIT-RATE",
        ///  "FLEXRAY-SAMPLE-CLOCK-PERIOD",
        /// </param>
        /// <returns>the configuration value, or an empty string if not found</returns>
        public string GetConfigValue(string strConfigName)
        {
            // Without a loaded file the result is "". strConfigName must equal a qualified element
            // name in the file exactly. The controller subtree comes first; without SetEcuId the
            // controller is null and only the cluster is searched.
            if (m_initialized)
            {
                // test to get value from the controller...
                XmlNode ConfigNode = FindSubnodeByNodeName(this.m_masterController, strConfigName);
                if (ConfigNode == null)
                {
                    // ...test to get value from the cluster node...
                    ConfigNode = FindSubnodeByNodeName(m_flexrayCluster, strConfigName);
                }
                if (ConfigNode != null)
                {
                    return this.GetFlxConfigValue(ConfigNode);
                }
            }
            return "";
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// gets the flexray cluster name selected by the SetClusterId function
        /// </summary>
        /// <returns>flexray cluster name</returns>
        public string GetSelectedClusterName()
        {
            if (m_initialized && m_flexrayCluster != null)
            {
                // The ID attribute wins, and only a cluster without an ID falls back to its first
                // child's value.
                if (m_flexrayCluster.Attributes != null)
                {
                    foreach (XmlAttribute attr in m_flexrayCluster.Attributes)
                    {
                        if (attr.Name.Equals("ID"))
                        {
                            return attr.Value;
                        }
                    }
                }
                return GetFlxConfigValue(m_flexrayCluster.FirstChild);
            }
            return "";
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// gets the Flexray controller name value selected by the SetEcuId function
        /// </summary>
        /// <returns>the controller name</returns>
        public string GetSelectedControllerName()
        {
            if (m_initialized && m_masterEcu != null)
            {
                // The same rule as for the cluster name applies: the ID attribute first, otherwise
                // the first child's value.
                if (m_masterEcu.Attributes != null)
                {
                    foreach (XmlAttribute attr in m_masterEcu.Attributes)
                    {
                        if (attr.Name.Equals("ID"))
                        {
                            return attr.Value;
                        }
                    }
                }
                return GetFlxConfigValue(m_masterEcu.FirstChild);
            }
            return "";
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// Gets the name of the ECU which is used as sender
        /// of the flexray frame refering to the specified slot id
        /// </summary>
        /// <param name="strInitialCmdSlotId">slot id contained in a frame send by a
        /// certain ECU on the flexray bus that can be monitored/simulated by the FlexRay8COM
        /// FlexRay16COM card</param>
        /// <returns>name of ecu</returns>
        public string GetEcuNameByTransmissionSlotId(string strInitialCmdSlotId)
        {
            // Only the selected channel is searched and the base cycle is ignored, so the first
            // triggering with this slot id decides the ECU.
            string FrameTriggerRef  =  GetFrameTriggeringReferenceBySlotId(this.m_flexrayChannel, strInitialCmdSlotId);
            if ("" ==  FrameTriggerRef)
            {
                return "";
            }
            XmlNode EcuNode = FindEcuByFrameTriggeringReference(m_fibexFile, FrameTriggerRef);
            if (EcuNode == null)
            {
                return "";
            }
            if (EcuNode.Attributes != null)
            {
                foreach (XmlAttribute attr in EcuNode.Attributes)
                {
                    if (attr.Name.Equals("ID"))
                    {
                        return attr.Value;
                    }
                }
            }
            return "";
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// set the id of the ECU to use. This function will interface to the FIBEX
        /// configured flexray environment
        /// </summary>
        /// <param name="strEcuNameID"></param>
        /// <returns>flexray ECU not defined error, controller not defined error</returns>
        public string SetEcuId(string strEcuNameID)
        {
            // With no file loaded or an empty ID, the call returns "" without changing the
            // selection.
            if(m_fibexFile != null && "" != strEcuNameID)
            {
                try
                {
                    // The field is overwritten before the check, so an unknown ID clears the
                    // previous ECU. A missing controller leaves the new ECU selected with a null
                    // controller.
                    m_masterEcu = FindEcuById(m_fibexFile, strEcuNameID);
                    if (m_masterEcu != null)
                    {
                        // The first fx:CONTROLLER anywhere in the ECU subtree is taken, and
                        // further controllers are ignored.
                        m_masterController = FindSubnodeByNodeName(m_masterEcu, "fx:CONTROLLER");
                        if (m_masterController == null)
                        {
                            return "Controller subnode for " + strEcuNameID + "node not found.";
                        }
                    }
                    else
                    {
                        return "Ecu id " + strEcuNameID + " not found.";
                    }
                }
                catch (System.SystemException e)
                {
                    return e.Message;
                }
            }
            return "";
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// this GetFlexRayEcuNamesByIndex method is not longer used.
        /// Internellay the FBX configuration nodes are getting directed by using the controller.<Id>
        /// node for Flexray HW configurations and the FlexRay Ecu references in the pool buffer for
        /// Flexray FrameTriggering configurations.
        /// </summary>
        /// <param name="iEcuIndex">we will not support more than one entry in
        /// this list of ECUs. therefore this function returns nothing</param>
        public string GetFlexRayEcuNamesByIndex(int iEcuIndex)
        {
            return "";
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// this GetClusterNamesByIndex method is not longer used.
        /// Internellay the FBX configuration nodes are getting directed by using the value
        /// of the cluster name.
        /// </summary>
        /// <param name="iEcuIndex">we will not support more than one entry in
        /// this list of ECUs. therefore this function returns nothing</param>
        public string GetClusterNamesByIndex(int iEcuIndex)
        {
            return "";
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// sets the name of the Flexray cluster definition, which is
        /// referenced by the Flexray environment found in the loaded FIBEX file
        /// see function LoadFibexFile. (load first)
        /// </summary>
        /// <param name="strClusterName">Flextray cluster name found in the FIBEX
        /// flexary Flexray Ressource folder
        /// </param>
        /// <returns>cluster not found error</returns>
        public string SetClusterId(string strClusterName)
        {
            // Unlike SetEcuId, an empty name or a missing file is reported as an error.
            if (m_fibexFile != null && "" != strClusterName)
            {
                try
                {
                    // The fields are updated step by step, so a failure after this line leaves the
                    // new cluster selected with the previous channel node.
                    m_flexrayCluster = FindFbxElementEntry(m_fibexFile, strClusterName, "fx:CLUSTER");
                    if (m_flexrayCluster == null)
                    {
                        return "Element " + strClusterName + "not found";
                    }
                    m_channelReference = GetChannelReference(m_flexrayCluster);
                    if ("" == m_channelReference)
                    {
                        return "Channel reference not found";
                    }
                    m_flexrayChannel = FindFbxElementEntry(m_fibexFile, m_channelReference, "fx:CHANNEL");
                    if (m_flexrayChannel == null)
                    {
                        return "Element " + m_channelReference + " not found";
                    }
                }
                catch (System.SystemException e)
                {
                    return e.Message;
                }
            }
            else
            {
                return "Not initialized.";
            }
            return "";
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// Loads an *.fbxf file (configuration file for Flexray environment). This
        /// file contains the configuration description for Flexray frame usage,
        /// controller data, cluster data,
        /// It is required for the SetClusterId and SetEcuId functions to work
        /// </summary>
        /// <param name="strFbxFileName">fibex file name</param>
        /// <returns>load file error: empty string on success or error string</returns>
        public string LoadFibexFile(string strFbxFileName)
        {
            m_fibexFile = new XmlDocument();
            if (m_fibexFile == null)
            {
                return "No file";
            }
            try
            {
                // With no resolver on the document or the reader, external DTDs and entities are
                // not fetched during the load.
                m_fibexFile.XmlResolver = null;
                // The using block closes the file even when Load throws.
                using (XmlTextReader reader = new XmlTextReader(strFbxFileName))
                {
                    reader.XmlResolver = null;
                    m_fibexFile.Load(reader);
                }
            }
            catch (System.SystemException e)
            {
                // XmlException and IOException derive from SystemException, so parse and file
                // errors come back as text.
                return e.Message;
            }
            // This line is reached only after a complete load.
            m_initialized = true;
            return "";
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// retrieves a update bit position entry for the ECU specified
        /// by a re-transmission frame definition [slotId, base cycle, cycle rep, channel]    
        /// </summary>
        /// <param name="strSlotId">slot id refering to a SlotId node in a 
        /// fx:FRAME-TRIGGERING node</param>
        /// <param name="strOffset">base cycle refering to a BASE-CYCLE node in a 
        /// fx:FRAME-TRIGGERING node</param>
        /// <param name="strRepetition">cycle repetition node refering to a 
        /// CYCLE-REPETITION node in a fx:FRAME-TRIGGERING node</param>
        /// <param name="strChannel">channel (should be already contained inside the
        /// current cluster definition)</param>
        /// <returns>the update bit position. If no entry is
        /// found, "-1" will be returned</returns>
        public string GetUpdateBitPosition(string strSlotId, string strOffset, string strRepetition, string strChannel)
        {
            string strUpdateBitPosition = "-1";
            // Slot id, base cycle and repetition are compared as text, only within the selected
            // channel.
            XmlNode UpdateParentNode = GetFrameTriggeringNodeBySlotId(this.m_flexrayChannel, strSlotId, strOffset, strRepetition);
            // The channel argument must equal the selected channel's name, otherwise "-1" is
            // returned even when the slot exists.
            if (UpdateParentNode == null || strChannel != GetFlxConfigValue(FindSubnodeByNodeName(this.m_flexrayChannel, "flexray:FLEXRAY-CHANNEL-NAME")))
            {
                return strUpdateBitPosition;
            }
            // The update bit position is the first one found under the SLOT-ID node's parent, in
            // document order.
            XmlNode UpdateNode = FindSubnodeByNodeName(UpdateParentNode.ParentNode, "fx:UPDATE-BIT-POSITION");
            if (UpdateNode != null)
            {
                strUpdateBitPosition = GetFlxConfigValue(UpdateNode);
            }
            return strUpdateBitPosition;
        }

        #endregion
    }
}
