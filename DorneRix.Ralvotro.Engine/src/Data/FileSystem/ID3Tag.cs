/*
 * Fixed-size byte buffers for the fields of an ID3v1 tag: a 3-byte identifier, 30-byte text
 * fields, a 4-byte year and a 1-byte genre.
 */
namespace DorneRix.Ralvotro.Engine.Data.FileSystem
{
    public class ID3Tag
    {
        public byte[] TAGID = new byte[3];
        public byte[] Title = new byte[30];
        public byte[] Artist = new byte[30];
        public byte[] Album = new byte[30];
        public byte[] Year = new byte[4];
        public byte[] Comment = new byte[30];
        public byte[] Genre = new byte[1];
    }

}
