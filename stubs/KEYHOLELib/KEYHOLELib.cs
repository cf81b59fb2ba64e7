// Stand-in for the globe viewer's COM type library KEYHOLELib (KHInterfaceClass), which has no
// Linux form. It is compiled into the program in place of the COM interop assembly. Instead of a
// viewer window it reads the KML document the program hands over and keeps a copy of it in the
// folder named by the KEYHOLE_STANDIN_DIR environment variable (default: <temp>/KEYHOLELib), so
// the document can be looked at after the program has deleted its temporary file.
namespace KEYHOLELib
{
    using System;
    using System.IO;
    using System.Xml;

    /// <summary>The viewer's automation object.</summary>
    public class KHInterfaceClass
    {
        private readonly string folder;

        /// <summary>Connects to the viewer; here, makes sure its folder exists.</summary>
        public KHInterfaceClass()
        {
            folder = Environment.GetEnvironmentVariable("KEYHOLE_STANDIN_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Path.GetTempPath(), "KEYHOLELib");
            }
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Opens a KML document. A missing file or one that is not XML fails, as the viewer would;
        /// otherwise the document is kept under its own file name in the folder.
        /// </summary>
        public void OpenFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            document.Save(Path.Combine(folder, Path.GetFileName(fileName)));
        }
    }
}
