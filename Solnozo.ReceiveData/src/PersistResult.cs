/*
 * Holds the file type, file name and path of one stored file as a plain settable container; Result
 * keeps a list of these.
 */
namespace Solnozo.ReceiveData
{
    public class PersistResult
    {
        private FileType _fileType;
        private string _filename;
        private string _filepath;

        public FileType FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }

        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        public string Filepath
        {
            get { return _filepath; }
            set { _filepath = value; }
        }
    }
}
