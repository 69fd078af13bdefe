using System.Windows.Forms;

namespace Lanrovia.Common
{
    /// <summary>
    /// 音声デコーダ: built in, or loaded from the plugins folder.
    /// </summary>
    public interface IAudioDecoder
    {
        string DecoderName { get; }
        bool IsHaveSettingDialog { get; }
        void SetApplicationVersion(string versionStr);
        /// <summary>
        /// Extensions with their dot, e.g. ".mp3".
        /// </summary>
        string[] GetSupportedExtensions();
        /// <summary>
        /// The file's PCM samples at the asked channel count, sample rate and sample size.
        /// </summary>
        byte[] Decode(string fileName, int channel, int samplerate, int samplebits);
        string GetPlayableAudioFileName(string fileName);
        AudioFileInformation LoadInformation(string fileName);
        void ReleaseResources();
        void ShowSettingDialog(IWin32Window parent);
    }

    /// <summary>
    /// 音声ファイルのタグ情報
    /// </summary>
    public class AudioFileInformation
    {
        public string Title = "";
        public string Artist = "";
        public string Album = "";
    }
}
