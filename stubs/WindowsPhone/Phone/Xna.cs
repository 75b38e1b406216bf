// Stand-in for the XNA parts the phone app calls: the media library's SavePicture (a file in the isolated store's Pictures folder) and Game.Exit.
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Host;

namespace Microsoft.Xna.Framework
{
    public class Game
    {
        public void Exit() { PhoneHost.Exit("game"); }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public sealed class MediaLibrary
    {
        public void SavePicture(string name, Stream source)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory("Pictures");
                using (Stream f = store.CreateFile("Pictures/" + name + ".jpg"))
                {
                    source.CopyTo(f);
                    PhoneHost.Print("[picture] " + name + " " + f.Length + " bytes");
                }
            }
        }
    }
}
