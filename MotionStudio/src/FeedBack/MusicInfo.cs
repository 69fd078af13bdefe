/*
 * Holds a song's client id, version, title, artist and duration as an XML-serializable type in a
 * fixed XML namespace. It sits beside the delegate types for the completion events of the
 * asynchronous Add calls for errors, play models, music, music lists and system information.
 */
using System;

namespace MotionStudio.FeedBack
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/")]
    public class MusicInfo
    {
        public string clientId { get; set; }
        public string version { get; set; }
        public string title { get; set; }
        public string artist { get; set; }
        public int duration { get; set; }
    }

    /// <summary>
    /// Each handler receives AsyncCompletedEventArgs, which reports the call's error or
    /// cancellation.
    /// </summary>
    public delegate void AddErrorCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void AddPlayModelCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void AddMusicCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void AddMusicListCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
    public delegate void AddSystemInfoCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}
