// Does what a COM client of this library does, for each of its two classes in turn:
// example <fibex file> <cluster id> <ecu id> [parameter ...]
namespace torneTec.FbxCtrConfiguration.Example
{
    using System;
    using System.Linq;

    /// <summary>
    /// Runs one load-and-query sequence against two IFbxCtrConfiguration implementations in turn
    /// and prints what each reports. Configure loads the FIBEX file, then selects the cluster and
    /// the ECU, and only then queries names, config values and pool buffers. Exceptions are printed
    /// rather than ending the run, so the second instance still runs. Each instance's queued
    /// importer messages are drained afterwards.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: example <fibex file> <cluster id> <ecu id> [parameter ...]");
                return;
            }

            foreach (IFbxCtrConfiguration configuration in new IFbxCtrConfiguration[] { new FbxCtrConfiguration(), new CBDImporterFacade() })
            {
                Console.WriteLine("== " + configuration.GetType().Name);
                try
                {
                    Configure(configuration, args);
                }
                catch (Exception e)
                {
                    Console.WriteLine("failed: " + e.Message);
                }

                string message;
                // Reads until a message comes back as an empty string; this runs even after
                // Configure failed, so the messages from a failed load still show.
                while ((message = configuration.GetNextImporterMessage()) != "")
                {
                    Console.WriteLine("importer message: " + message);
                }
            }
        }

        private static void Configure(IFbxCtrConfiguration configuration, string[] args)
        {
            // Each step runs only while every earlier step returned an empty string, so the first
            // error is the one reported and the later steps are skipped.
            string error = configuration.LoadFibexFile(args[0]);
            if (error == "")
            {
                error = configuration.SetClusterId(args[1]);
            }

            if (error == "")
            {
                error = configuration.SetEcuId(args[2]);
            }

            if (error != "")
            {
                Console.WriteLine("error: " + error);
                return;
            }

            Console.WriteLine("cluster: " + configuration.GetSelectedClusterName());
            Console.WriteLine("ECU: " + configuration.GetSelectedControllerName());
            foreach (string parameter in args.Skip(3))
            {
                Console.WriteLine(parameter + " = " + configuration.GetConfigValue(parameter));
            }

            // This cast throws if the instance does not implement IFbxPduInformation, and Main's
            // catch prints the failure.
            IFbxPduInformation pduInformation = (IFbxPduInformation)configuration;
            // Buffer indices start at zero, and the loop stops at the first index for which the
            // call returns 0.
            for (int i = 0; configuration.GetPoolBufferConfiguration(i, out string slotId, out string offset, out string repetition, out string channel, out string maxBufferLength) != 0; i++)
            {
                Console.WriteLine(
                    "buffer " + i + ": slot " + slotId + ", offset " + offset + ", repetition " + repetition + ", channel " + channel
                    + ", length " + maxBufferLength + ", update bit " + pduInformation.GetUpdateBitPosition(slotId, offset, repetition, channel)
                    + ", sent by " + configuration.GetEcuNameByTransmissionSlotId(slotId));
            }
        }
    }
}
