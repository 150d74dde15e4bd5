/*
 * Holds one received file as a name, an extension and its raw bytes. Outside code can only read
 * these values; only code in this assembly can create an instance and fill it through the three
 * internal setters.
 */
namespace Solnozo.ReceiveData
{
    public sealed class Attachment
    {
        private string filename;
        private byte[] filedata;
        private string fileextension;

        public string Filename
        {
            get{return filename;}
        }

        public string FileExtension
        {
            get{ return fileextension;}
        }

        public byte[] Filedata
        {
            get{return filedata;}            
        }
        
        
        internal Attachment()
        {
        }


        internal void SetFilename(string filename)
        {
            this.filename = filename;
        }


    internal void SetFileExtension(string fileextension)
    {
      this.fileextension = fileextension;
    }


        internal void SetFiledata(byte[] filedata)
        {
            this.filedata = filedata;
        }
    }
}
