// Stand-in for the maker's message resource handler (torneTec.Common.MessageResourceHandler), written
// for this project. A resource file holds one message a line, "main.sub.id=text"; a line that starts
// with # is a comment.
namespace torneTec.Common.MessageResourceHandler
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

    public interface ITextResourceContainer
    {
        void AddResource(FileInfo resourceFile);

        string GetMessageText(int mainModuleNumber, int subModuleNumber, int messageId, CultureInfo culture);
    }

    public static class TextResourceContainerFactory
    {
        public static ITextResourceContainer Create()
        {
            return new TextResourceContainer();
        }

        private class TextResourceContainer : ITextResourceContainer
        {
            private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

            public void AddResource(FileInfo resourceFile)
            {
                foreach (string line in File.ReadAllLines(resourceFile.FullName))
                {
                    int separator = line.IndexOf('=');
                    if (!line.StartsWith("#") && separator > 0)
                    {
                        this.texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                    }
                }
            }

            /// <summary>
            /// The text of a message; the files are of one culture each, named in the file name.
            /// </summary>
            public string GetMessageText(int mainModuleNumber, int subModuleNumber, int messageId, CultureInfo culture)
            {
                return this.texts[mainModuleNumber + "." + subModuleNumber + "." + messageId];
            }
        }
    }
}
