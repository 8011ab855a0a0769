using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using RENSAREN.VALMELOR.LookingGlass.ByteCodeEngine;


namespace RENSAREN.VALMELOR.LookingGlass {

	/// <summary>
	/// Provides the serialization access into and out from XML forms and CLASS universal format.
	/// </summary>
	public class ModelFileIO {

		/// <summary>
		/// The static constructor never throws; a failed engine setup leaves binary operations
		/// unavailable while XML operations still work.
		/// </summary>
		static ModelFileIO() {
			try {
				CommitSetup();
			}
			catch(Exception e) {
				System.Console.WriteLine("Failure to configure the byte code engine facade for binary operations: "+e.Message);
				// Clearing the engine here makes every binary call throw InvalidOperationException
				// instead of using a partly built engine.
				implementation = null;
			}
		}

		private static void CommitSetup() {
			implementation = new ModelFileIOImpl();
		}

		/// <summary>
		/// Null means no binary engine is configured; every binary entry point checks this before
		/// use.
		/// </summary>
		private static IBCEngineIOContract? implementation;
		private static XmlSerializer? serializer;
		private static XmlSerializer? groupSerializer;
		private static ModelFileIO? instance;

		/// <summary>
		/// Constants may hold control characters (a string concatenation recipe holds U+0001) and
		/// line ends, which are written and read back as character references.
		/// </summary>
		private static readonly XmlWriterSettings writerSettings = new XmlWriterSettings { Indent = true, CheckCharacters = false, NewLineHandling = NewLineHandling.Entitize };
		private static readonly XmlReaderSettings readerSettings = new XmlReaderSettings { CheckCharacters = false };

		/// <summary>
		/// The path to the loaded compilation library DLL being used for
		/// byte code engine operations.
		/// </summary>
        public static string? AssemblyFile  { get; set; }

		/// <summary>
		/// The byte code engine core class type name.
		/// </summary>
        public static string? ByteCodeEngineImpl { get; set; }

		/// <summary>
		/// The byte code engine selection identifier.
		/// </summary>
        public static string? BCESelection  { get; set; }

		/// <summary>
		/// Saves a <see cref="ClassModel"/> to an XML text file.
		/// </summary>
		/// <param name="path">the file path to save to</param>
		/// <param name="model">the model to save</param>
		/// <remarks>The <c>path</c> should reference an existing and writable location.</remarks>
		public void SaveXML(String path, ClassModel model) {
			// Serializers are created on first use and then reused for every later call.
			EnsureSerializerExists();
			using XmlWriter file = XmlWriter.Create(path, writerSettings);
			// The null-conditional call only skips serialization if the serializer was never
			// created, which EnsureSerializerExists prevents.
			serializer?.Serialize(file, model);
		}
		
		/// <summary>
		/// Loads an XML version of a <see cref="ClassModel" /> from a file path
		/// and builds an object instance of it.
		/// </summary>
		/// <param name="path">the xml model file</param>
		/// <returns>the <see cref="ClassModel" /> object created</returns>
		public ClassModel? LoadXML(String path) {
			ClassModel? model = null;
			EnsureSerializerExists();
			using(XmlReader file = XmlReader.Create(path, readerSettings)) {
				// A file whose root is not a ClassModel yields null from the "as" cast.
				model = serializer?.Deserialize(file) as ClassModel;
			}

			// Opcode details are rebuilt after loading and each instruction is passed back to its
			// block, so a loaded model has the same opcode data as one built in memory.
			if(model != null)
			foreach(MethodModel method in model.Methods) {
				if(method.Block != null && method.Block.Count>0) {
					foreach(Instruction ins in method.Block.InstructionsList) {
						ins.OpcodeDetail = AssemblerUtil.LookupByText(ins.OpcodeName);
						method.Block.Update(ins);
					}
				}
			}
			return model;
		}

		/// <summary>
		/// Saves a collection <see cref="ClassModelGroup"/> of <see cref="ClassModel"/> to an XML file.
		/// </summary>
		/// <param name="path">the file path</param>
		/// <param name="models">the object collection</param>
		/// <remarks>The <c>path</c> should reference an existing and writable location.</remarks>
		public void SaveGroupXML(String path, ClassModelGroup models) {
			// The group and single-model serializers are created together, so one call readies
			// both.
			EnsureSerializerExists();
			using XmlWriter file = XmlWriter.Create(path, writerSettings);
			groupSerializer?.Serialize(file, models);
		}
		
		/// <summary>
		/// Loads an XML version of a <see cref="ClassModelGroup" /> collection from a file path
		/// and builds an object instance of it.
		/// </summary>
		/// <param name="path">the xml model file</param>
		/// <returns>the <see cref="ClassModelGroup"/> object created</returns>
		public ClassModelGroup? LoadGroupXML(String path) {
			ClassModelGroup? smodels = null;
			EnsureSerializerExists();
			using(XmlReader file = XmlReader.Create(path, readerSettings)) {
				smodels = groupSerializer?.Deserialize(file) as ClassModelGroup;
			}

			// Every model in the group gets the same opcode rebuild as LoadXML.
			if(smodels != null)
			foreach(ClassModel model in smodels) {
				foreach(MethodModel method in model.Methods) {
					if(method.Block!=null && method.Block.Count>0) {
						foreach(Instruction ins in method.Block.InstructionsList) {
							ins.OpcodeDetail = AssemblerUtil.LookupByText(ins.OpcodeName);
							method.Block.Update(ins);
						}
					}
				}
			}
			return smodels;
		}

		/// <summary>
		/// Saves a <see cref="ClassModel"/> to a compiled java file.
		/// </summary>
		/// <param name="path">the file path to save to.</param>
		/// <param name="model">the object instance</param>
		/// <remarks>The <c>path</c> should reference an existing and writable location.</remarks>
		/// <exception cref="InvalidOperationException">if the byte code engine DLL has not been loaded.</exception> 
		public void SaveBinary(String path, ClassModel model) {
			// Binary saving is delegated entirely to the configured engine.
			if(implementation != null) {
				implementation.SaveBinary(path, model);
			}
			else {
				throw new InvalidOperationException("A dynamic byte code engine DLL assembly has not been loaded yet. Funtionality for binary IO operations is not available.");
			}
		}

		/// <summary>
		/// Saves a <see cref="ClassModel" /> object instance to a software stream.
		/// </summary>
		/// <param name="stream">the destination stream</param>
		/// <param name="model">the object instance</param>
		/// <exception cref="InvalidOperationException">if the byte code engine DLL has not been loaded.</exception> 
		public void SaveStream(Stream stream, ClassModel model) {
			if(implementation != null) {
				implementation.SaveStream(stream, model);
			}
			else {
				throw new InvalidOperationException("A dynamic byte code engine DLL assembly has not been loaded yet. Funtionality for binary IO operations is not available.");
			}
		}

		/// <summary>
		/// Converts a <see cref="ClassModel"/> into a sequence of bytes representing the class file
		/// format.
		/// </summary>
		/// <param name="model">the class model source</param>
		/// <returns>the sequence of bytes for the class file</returns>
		public byte[] SaveTo(ClassModel model) {
			// The buffer is copied out before the stream is disposed; if SaveStream throws,
			// nothing is returned.
			byte[] buffer = null;
			using(MemoryStream stream = new MemoryStream()) {
				this.SaveStream(stream, model);
				buffer = stream.ToArray();
			}
			return buffer;
		}

		/// <summary>
		/// Converts an array of bytes in to a <see cref="ClassModel" /> object instance.
		/// </summary>
		/// <param name="cfbytes">the file buffer</param>
		/// <returns>the object created</returns>
		public ClassModel LoadFrom(byte[] cfbytes) {
			// This throws InvalidOperationException when no engine is configured, since LoadStream
			// does.
			ClassModel model = null;
			using(MemoryStream stream = new MemoryStream(cfbytes)) {
				model = LoadStream(stream);
			}
			return model;
		}

		/// <summary>
		/// Loads a machine coded object from disk into an in-memory object instance.
		/// </summary>
		/// <param name="path">the source file path</param>
		/// <returns>the object instance loaded</returns>
		/// <exception cref="InvalidOperationException">if the byte code engine DLL has not been loaded.</exception> 
		/// <exception cref="ArgumentException">if the file is not a class file (wrong magic) or is cut short.</exception>
		public ClassModel? LoadBinary(String path) {
			ClassModel? model = null;
			if(implementation != null) {
				model = implementation.LoadBinary(path);
			}
			else {
				throw new InvalidOperationException("A dynamic byte code engine DLL assembly has not been loaded yet. Funtionality for binary IO operations is not available.");
			}
			return model;
		}

		/// <summary>
		/// Reads in a serialized object from a software stream.
		/// </summary>
		/// <param name="stream">the input stream to read</param>
		/// <returns>a <see cref="ClassModel"/> object instance</returns>
		/// <exception cref="InvalidOperationException">if the byte code engine DLL has not been loaded.</exception> 
		public ClassModel? LoadStream(Stream stream) {
			ClassModel? model = null;
			if(implementation != null) {
				model = implementation.LoadStream(stream);
			}
			else {
				throw new InvalidOperationException("A dynamic byte code engine DLL assembly has not been loaded yet. Funtionality for binary IO operations is not available.");
			}
			return model;
		}

		/// <summary>
		/// Reads in a serialized object from a software stream.
		/// </summary>
		/// <param name="stream">the input stream to read</param>
		/// <returns>a <see cref="ClassModel"/> object instance</returns>
		public object? DecodeBinaryObject(Stream stream) {
			// Unlike LoadStream, this never throws: any failure, including a missing engine, is
			// written to the console and returns null.
			try {
				return LoadStream(stream);
			}
			catch(Exception e) {
				Console.WriteLine(e.Message);
				Console.WriteLine(e.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Configures for manual wiring of dependencies for binary IO operations.
		/// </summary>
		/// <param name="bceSelection">the byte code engine selection</param>
		/// <param name="assemblyFile">the loaded DLL file path</param>
		/// <param name="byteCodeEngineImpl">the top-level class name of the engine</param>
		public static void ManualConfigure(String bceSelection, String assemblyFile, String byteCodeEngineImpl) {
			//reset without a changeling configuration noticable
			implementation = null;
			ModelFileIO.BCESelection = bceSelection;
			ModelFileIO.AssemblyFile = assemblyFile;
			ModelFileIO.ByteCodeEngineImpl = byteCodeEngineImpl;
			try {
				// Configuration values are set before CommitSetup so the engine is built from
				// them.
				CommitSetup();
			}
			catch(Exception e) {
				System.Console.WriteLine("Failure to configure the byte code engine facade for binary operations: "+e.Message);
				implementation = null;
			}
		}

		/// <summary>
		/// Gets and sets the singleton instance to this value tied to this system realm.
		/// </summary>
		public static ModelFileIO Instance {
			// Lazy creation without locking; concurrent first calls may build separate instances,
			// though all share the static engine and serializers.
			get {
				if(instance == null){
					instance = new ModelFileIO();
				}
				return instance;
			}
		}

		/// <summary>
		/// Helper method to ensure a possibly-lazy serializer has been loaded and ready
		/// for XML IO operations.
		/// </summary>
		private static void EnsureSerializerExists() {
			// Each serializer is created only once and reused.
			if(serializer == null) {
				serializer = new XmlSerializer(typeof(ClassModel));
			}

			if(groupSerializer == null) {
				groupSerializer = new XmlSerializer(typeof(ClassModelGroup));
			}
		}
	}
}
