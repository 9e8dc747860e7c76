using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml.Controls;

namespace SoundSynthLab.Common
{
    /// <summary>
    /// Keeps the navigation state of each registered frame in one file of the app's local folder,
    /// written on suspend and read back after the system ended the app.
    /// </summary>
    internal sealed class SuspensionManager
    {
        private const string SessionStateFilename = "_sessionState.xml";
        private static Dictionary<string, Frame> RegisteredFrames = new Dictionary<string, Frame>();

        public static void RegisterFrame(Frame frame, string sessionStateKey)
        {
            RegisteredFrames[sessionStateKey] = frame;
        }

        public static async Task SaveAsync()
        {
            try
            {
                var sessionState = new Dictionary<string, string>();
                foreach (var registered in RegisteredFrames)
                    sessionState[registered.Key] = registered.Value.GetNavigationState();

                StorageFile file = await ApplicationData.Current.LocalFolder.CreateFileAsync(
                    SessionStateFilename, CreationCollisionOption.ReplaceExisting);
                using (Stream stream = await file.OpenStreamForWriteAsync())
                {
                    new DataContractSerializer(typeof(Dictionary<string, string>)).WriteObject(stream, sessionState);
                }
            }
            catch (Exception e)
            {
                throw new SuspensionManagerException(e);
            }
        }

        public static async Task RestoreAsync()
        {
            try
            {
                StorageFile file = await ApplicationData.Current.LocalFolder.GetFileAsync(SessionStateFilename);
                Dictionary<string, string> sessionState;
                using (Stream stream = await file.OpenStreamForReadAsync())
                {
                    sessionState = (Dictionary<string, string>)new DataContractSerializer(
                        typeof(Dictionary<string, string>)).ReadObject(stream);
                }

                // Each frame gets back its own history, so the page that was open shows again.
                foreach (var registered in RegisteredFrames)
                {
                    if (sessionState.TryGetValue(registered.Key, out string navigationState))
                        registered.Value.SetNavigationState(navigationState);
                }
            }
            catch (Exception e)
            {
                throw new SuspensionManagerException(e);
            }
        }
    }

    public class SuspensionManagerException : Exception
    {
        public SuspensionManagerException(Exception e)
            : base("SuspensionManager failed", e)
        {
        }
    }
}
