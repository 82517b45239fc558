/*
 * Serves as a base class: the constructor runs Translate, and every other virtual member throws
 * unless a subclass overrides it to supply names, colours and the types whose assemblies hold the
 * resources. The stream helpers build resource names from a kind prefix and a file name, then
 * fetch them from the assembly given by the matching Get...AssemblyType method.
 */
using System;
using System.Reflection;
using System.IO;

namespace RenriVel
{
	public class IRenriVel  {
		public bool IsVocal;
		public String TrNo;
		public String TrEndOfGame;
		public String TrYouGetABadge;
		public String TrWouldYouLikeToRestart;
		public String TrLevel;
		public String TrFamily;
		public String TrKontroll;

		public IRenriVel ()
		{
			// Runs the override before the subclass constructor body, so Translate must not depend
			// on state that body sets.
			Translate ();
		}

		public virtual void Translate(){
			throw new Exception("Should be sub-classed");
		}

		public virtual String GetApplicationName(){
			throw new Exception("Should be sub-classed");
		}

		public virtual String GetAppKey(){
			throw new Exception("Should be sub-classed");
		}

		public virtual Tuple<int,int,int,int> GetDarkColor(){
			throw new Exception("Should be sub-classed");
		}

		public virtual Tuple<int,int,int,int> GetLightColor(){
			throw new Exception("Should be sub-classed");
		}
			
		public virtual Type GetBasicFileAssemblyType () {
			throw new Exception ("Should be sub-classed");
		}

		public virtual Type GetImageAssemblyType () {
			throw new Exception ("Should be sub-classed");
		}

		public virtual Type GetSoundAssemblyType () {
			throw new Exception ("Should be sub-classed");
		}

		/// <summary>
		/// Resource names are "RenriVel.Files." plus the given name, looked up in the assembly that
		/// declares inType, so each resource kind can live in a different assembly. For an unknown
		/// name GetManifestResourceStream returns null.
		/// </summary>
		public Stream GetStream (string inFilename, Type inType) {
			Assembly assembly = inType.GetTypeInfo ().Assembly; // <--- getting the correct assembly here
			return assembly.GetManifestResourceStream ("RenriVel.Files." + inFilename);
		}

		public string ReadPackageFile(string inFilename) {
			Stream stream = GetStream (inFilename, GetBasicFileAssemblyType ());

			// A missing resource gives a null stream, which StreamReader rejects with
			// ArgumentNullException; disposing the reader also closes the stream.
			using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}

		public Stream GetImageStream(string inImageName) {
			// For example, "logo.png" becomes "RenriVel.Files.Img.logo.png".
			Stream s = GetStream ("Img." + inImageName, GetImageAssemblyType ());
			s.Seek (0, System.IO.SeekOrigin.Begin);// !!!! REQUIRED !!!!
			return s;
		}

		public Stream GetBasicFileStream(string inImageName) {
			return GetStream (inImageName, GetBasicFileAssemblyType ());
		}

		public Stream GetSoundStream(string inSndName){
			// Sound streams get the "Snd." prefix and, unlike images, are returned without a Seek.
			return GetStream ("Snd." + inSndName, GetSoundAssemblyType());
		}
	}
}
