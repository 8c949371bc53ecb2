namespace BriraTra.Swip.Swan.Execution
{
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;

    /// <summary>
    /// A set of options that defined the way to execute a run
    /// </summary>
    [DataContract(Namespace = "http://schemas.BriraTra.com/swan/1.0.0")]
    public class SwanRunOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwanRunOptions"/> class.
        /// </summary>
        public SwanRunOptions()
        {
            // These defaults apply to new instances only. DataContractSerializer does not run this
            // constructor when reading, so members absent from a file stay null.
            this.UserForcingOptions = new SwanForcingOptions();
            this.RemoteNodeName = string.Empty;
            this.ExecutableProfileName = string.Empty;
        }

        /// <summary>
        /// Gets or sets a value indicating whether true if executed by cluster, otherwise false.
        /// </summary>
        [DataMember]
        public bool UseRemoteExecution { get; set; }

        /// <summary>
        /// Gets or sets the remote node name.
        /// </summary>
        [DataMember]
        public string RemoteNodeName { get; set; }

        /// <summary>
        /// Gets or sets the name of the remote executable profile to use to execute the model.
        /// If not specified the default executable profile for the platform will be used
        /// </summary>
        [DataMember]
        public string ExecutableProfileName { get; set; }

        /// <summary>
        /// Gets or sets the forcing options to use when generating timeseries from hindcast
        /// </summary>
        [DataMember]
        public SwanForcingOptions UserForcingOptions { get; set; }

        /// <summary>
        /// Save Swan RunOptions in a file
        /// </summary>
        /// <param name="fileName">file to write .xml</param>
        /// <param name="options">Swan RunOptions</param>
        public static void SaveToFile(string fileName, SwanRunOptions options)
        {
            var xmlSerializer = new DataContractSerializer(typeof(SwanRunOptions));
            var dir = Path.GetDirectoryName(fileName);
            // A bare file name gives an empty directory, and the file is then written to the
            // current directory.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // An existing file is overwritten.
            using (var xmlWriter = XmlWriter.Create(fileName, new XmlWriterSettings() { Indent = true, Encoding = System.Text.Encoding.UTF8 }))
            {
                xmlSerializer.WriteObject(xmlWriter, options);
            }
        }

        /// <summary>
        /// Load from file
        /// </summary>
        /// <param name="fileName">file to load .xml</param>
        /// <returns>A swan RunOptions</returns>
        public static SwanRunOptions LoadFromFile(string fileName)
        {
            var xmlSerializer = new DataContractSerializer(typeof(SwanRunOptions));
            // FileMode.Open throws if the file is missing, and FileShare.Read lets other readers
            // open it at the same time.
            using (var fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // ReadObject throws if the root element does not match the SwanRunOptions contract
                // and namespace.
                return xmlSerializer.ReadObject(fileStream) as SwanRunOptions;
            }
        }
    }
}
