/*
 * Runs one set of tests against both IFbxCtrConfiguration classes: each subclass supplies a new
 * instance through Create and its own channel name through ChannelA, and xUnit runs every
 * inherited test once per subclass. Each test reads sample.xml, or a variant of it made by
 * SampleWith, and selects cluster CL_FR and an ECU through Open before it queries. The calls
 * return "" on success and a non-empty message on refusal, and they are made in this order: file,
 * cluster, ECU, then queries.
 */
namespace torneTec.FbxCtrConfiguration.Tests
{
    using System;
    using System.IO;
    using Xunit;

    /// <summary>
    /// The jobs of both classes, called through their COM interfaces on the sample FIBEX file.
    /// </summary>
    public abstract class ConfigurationTests
    {
        /// <summary>
        /// Resolved against AppContext.BaseDirectory, so the file is found whatever the working
        /// directory is.
        /// </summary>
        protected static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "sample.xml");

        /// <summary>
        /// The channel of the sample's frame triggerings on channel A, as the class names it.
        /// </summary>
        protected abstract string ChannelA { get; }

        protected abstract IFbxCtrConfiguration Create();

        /// <summary>
        /// Writes the sample with one piece of its text changed to a file of its own.
        /// </summary>
        protected static string SampleWith(string oldText, string newText)
        {
            string text = File.ReadAllText(Sample);
            // Fails the test when the text is absent, because Replace would otherwise leave the
            // sample unchanged and the test would pass or fail on the unmodified file.
            Assert.Contains(oldText, text);
            // A new GUID name gives each variant its own file, so variants never overwrite one
            // another or the sample.
            string fileName = Path.Combine(AppContext.BaseDirectory, Guid.NewGuid() + ".xml");
            // Replace changes every occurrence: replacing "<fx:SLOT-ID>3</fx:SLOT-ID>" alters each
            // timing with slot 3, not only the first.
            File.WriteAllText(fileName, text.Replace(oldText, newText));
            return fileName;
        }

        protected IFbxCtrConfiguration Open(string ecuId, string fileName = null)
        {
            IFbxCtrConfiguration configuration = this.Create();
            // Each setup step is asserted, so a broken load or selection fails here instead of in
            // the query that follows. A null fileName means the unmodified sample.
            Assert.Equal("", configuration.LoadFibexFile(fileName ?? Sample));
            Assert.Equal("", configuration.SetClusterId("CL_FR"));
            Assert.Equal("", configuration.SetEcuId(ecuId));
            return configuration;
        }

        [Fact]
        public void LoadFibexFile_LoadsTheSampleAndReportsAMissingFile()
        {
            Assert.Equal("", this.Create().LoadFibexFile(Sample));
            // A missing file has to produce a message; an exception would fail the test.
            Assert.NotEqual("", this.Create().LoadFibexFile(Path.Combine(AppContext.BaseDirectory, "missing.xml")));
        }

        [Fact]
        public void SetClusterId_SelectsTheClusterAndRefusesAnUnknownOne()
        {
            IFbxCtrConfiguration configuration = this.Create();
            configuration.LoadFibexFile(Sample);
            // Nothing is selected right after loading, so the name is "".
            Assert.Equal("", configuration.GetSelectedClusterName());
            Assert.NotEqual("", configuration.SetClusterId("CL_UNKNOWN"));
            // A refused ID does not block a later valid selection.
            Assert.Equal("", configuration.SetClusterId("CL_FR"));
            Assert.Equal("CL_FR", configuration.GetSelectedClusterName());
        }

        [Fact]
        public void SetEcuId_SelectsTheEcuAndRefusesAnUnknownOne()
        {
            IFbxCtrConfiguration configuration = this.Create();
            configuration.LoadFibexFile(Sample);
            configuration.SetClusterId("CL_FR");
            Assert.Equal("", configuration.GetSelectedControllerName());
            Assert.Equal("", configuration.SetEcuId("ECU_1"));
            Assert.NotEqual("", configuration.SetEcuId("ECU_UNKNOWN"));
            Assert.Equal("", configuration.SetEcuId("ECU_2"));
            // The selected controller is named by its ECU's ID.
            Assert.Equal("ECU_2", configuration.GetSelectedControllerName());
        }

        /// <summary>
        /// Controller values differ by ECU, such as the key slot usage of ECU_1 to ECU_3.
        /// MACRO-PER-CYCLE and MINISLOT-ACTION-POINT-OFFSET are cluster values that are read
        /// through the same call.
        /// </summary>
        [Theory]
        [InlineData("ECU_1", "flexray:KEY-SLOT-USAGE", "STARTUP-SYNC")]
        [InlineData("ECU_2", "flexray:KEY-SLOT-USAGE", "SYNC")]
        [InlineData("ECU_3", "flexray:KEY-SLOT-USAGE", "NONE")]
        [InlineData("ECU_1", "flexray:STARTUP-SYNC", "1")]
        [InlineData("ECU_1", "flexray:LISTEN-TIMEOUT", "401202")]
        [InlineData("ECU_1", "flexray:MACRO-PER-CYCLE", "5000")]
        [InlineData("ECU_1", "flexray:MINISLOT-ACTION-POINT-OFFSET", "2")]
        public void GetConfigValue_ReadsControllerAndClusterParameters(string ecuId, string parameter, string expected)
        {
            Assert.Equal(expected, this.Open(ecuId).GetConfigValue(parameter));
        }

        [Fact]
        public void GetPoolBufferConfiguration_GivesTheEcusInputsUntilThereAreNoMore()
        {
            IFbxCtrConfiguration configuration = this.Open("ECU_2");
            // Indexes start at 1. A return of 1 means the outs were filled: slot 3, offset 1,
            // repetition 2, channel A in the class's naming, maximum buffer length 8.
            Assert.Equal(1, configuration.GetPoolBufferConfiguration(1, out string slotId, out string offset, out string repetition, out string channel, out string maxBufferLength));
            Assert.Equal(new[] { "3", "1", "2", this.ChannelA, "8" }, new[] { slotId, offset, repetition, channel, maxBufferLength });
            // Index 2 returns 0, so ECU_2 has exactly one input in the sample.
            Assert.Equal(0, configuration.GetPoolBufferConfiguration(2, out slotId, out offset, out repetition, out channel, out maxBufferLength));
        }

        [Fact]
        public void GetEcuNameByTransmissionSlotId_GivesTheSenderOfTheSlot()
        {
            IFbxCtrConfiguration configuration = this.Open("ECU_1");
            Assert.Equal("ECU_3", configuration.GetEcuNameByTransmissionSlotId("3"));
            // A slot that no triggering uses gives "", not an error.
            Assert.Equal("", configuration.GetEcuNameByTransmissionSlotId("99"));

            // slot 4 sent by no ECU
            configuration = this.Open("ECU_1", SampleWith("<fx:OUTPUT-PORT ID=\"OUT_2_B4\"><fx:FRAME-TRIGGERING-REF ID-REF=\"FT_B4\"/></fx:OUTPUT-PORT>", ""));
            // The replacement deletes the whole output port element, so no connector sends FT_B4
            // any longer.
            Assert.Equal("", configuration.GetEcuNameByTransmissionSlotId("4"));
        }
    }

    public class FbxCtrConfigurationTests : ConfigurationTests
    {
        protected override string ChannelA => "A";

        /// <summary>
        /// This class names channels "A" and "B".
        /// </summary>
        protected override IFbxCtrConfiguration Create() => new FbxCtrConfiguration();

        [Fact]
        public void GetUpdateBitPosition_ReadsTheUpdateBitBesideTheSlotId()
        {
            // The update bit is inserted into the timing, right after its slot id, because this
            // class reads it from there.
            string fileName = SampleWith("<fx:SLOT-ID>3</fx:SLOT-ID>", "<fx:SLOT-ID>3</fx:SLOT-ID><fx:UPDATE-BIT-POSITION>63</fx:UPDATE-BIT-POSITION>");
            // The cast throws unless the class also implements IFbxPduInformation.
            IFbxPduInformation pduInformation = (IFbxPduInformation)this.Open("ECU_1", fileName);
            Assert.Equal("63", pduInformation.GetUpdateBitPosition("3", "1", "2", "A"));
            // "-1" stands for a timing that has no update bit.
            Assert.Equal("-1", pduInformation.GetUpdateBitPosition("1", "0", "1", "A"));

            // slot 3 also at offset 0, repetition 1, with update bit 7
            fileName = SampleWith("<fx:SLOT-ID>1</fx:SLOT-ID>", "<fx:SLOT-ID>3</fx:SLOT-ID><fx:UPDATE-BIT-POSITION>7</fx:UPDATE-BIT-POSITION>");
            pduInformation = (IFbxPduInformation)this.Open("ECU_1", fileName);
            // The lookup matches slot, offset, repetition and channel together. The former slot-1
            // timing now matches 3/0/1/A.
            Assert.Equal("7", pduInformation.GetUpdateBitPosition("3", "0", "1", "A"));
            // Each variant starts from the sample, so the original slot-3 timing has no update bit
            // in this file.
            Assert.Equal("-1", pduInformation.GetUpdateBitPosition("3", "1", "2", "A"));
            Assert.Equal("-1", pduInformation.GetUpdateBitPosition("3", "0", "1", "B"));
        }
    }

    public class CBDImporterFacadeTests : ConfigurationTests
    {
        protected override string ChannelA => "CH_A";

        /// <summary>
        /// This class names channels by their FIBEX IDs, such as CH_A.
        /// </summary>
        protected override IFbxCtrConfiguration Create() => new CBDImporterFacade();

        [Fact]
        public void LoadFibexFile_RefusesAFibexVersionOtherThan3()
        {
            string fileName = SampleWith("VERSION=\"3.1.0\"", "VERSION=\"2.0.1\"");
            // The sample declares version 3.1.0, which SampleWith confirms before replacing it.
            // Any other major version is refused with this exact text.
            Assert.Equal("Fibex file version 2.0.1 not supported.", this.Create().LoadFibexFile(fileName));
        }

        [Fact]
        public void GetUpdateBitPosition_ReadsThePduInstancesUpdateBit()
        {
            IFbxPduInformation pduInformation = (IFbxPduInformation)this.Open("ECU_1");
            // The unmodified sample already yields 63 here, read from the PDU instance of the
            // frame, unlike the other class's test, which inserts the value.
            Assert.Equal("63", pduInformation.GetUpdateBitPosition("3", "1", "2", "CH_A"));
            Assert.Equal("-1", pduInformation.GetUpdateBitPosition("1", "0", "1", "CH_A"));

            // slot 3 also on channel B at offset 0, repetition 4, without an update bit
            pduInformation = (IFbxPduInformation)this.Open("ECU_1", SampleWith("<fx:SLOT-ID>4</fx:SLOT-ID>", "<fx:SLOT-ID>3</fx:SLOT-ID>"));
            // Both timings now use slot 3, so the result must depend on offset, repetition and
            // channel as well.
            Assert.Equal("63", pduInformation.GetUpdateBitPosition("3", "1", "2", "CH_A"));
            Assert.Equal("-1", pduInformation.GetUpdateBitPosition("3", "0", "4", "CH_B"));
        }

        [Fact]
        public void GetNextImporterMessage_GivesTheCheckersMessageForATriggeringThatNoEcuSends()
        {
            string fileName = SampleWith("<fx:OUTPUT-PORT ID=\"OUT_2_B4\"><fx:FRAME-TRIGGERING-REF ID-REF=\"FT_B4\"/></fx:OUTPUT-PORT>", "");
            IFbxCtrConfiguration configuration = this.Open("ECU_1", fileName);
            // With the output port gone, the checker's warning for FT_B4 is filled in from the
            // triggering ID and the slot.
            Assert.Equal("Frame triggering FT_B4 (slot id 4) is sent by no ECU.", configuration.GetNextImporterMessage());
            // Messages are taken one per call, and "" means none are left, so only one message
            // arose.
            Assert.Equal("", configuration.GetNextImporterMessage());
        }

        [Fact]
        public void GetNextImporterMessage_GivesTheImportersMessageForAPortThatRefersToNoTriggering()
        {
            // Only the port's reference changes, so IN_1_A3 points at a triggering that the
            // cluster does not have.
            string fileName = SampleWith("\"IN_1_A3\"><fx:FRAME-TRIGGERING-REF ID-REF=\"FT_A3\"", "\"IN_1_A3\"><fx:FRAME-TRIGGERING-REF ID-REF=\"FT_X\"");
            // The importer's warning names the port and the unknown reference, and the first
            // message queued is this one.
            Assert.Equal(
                "Port IN_1_A3 refers to frame triggering FT_X, which no channel of the cluster holds; the port is left out.",
                this.Open("ECU_1", fileName).GetNextImporterMessage());
        }
    }
}
