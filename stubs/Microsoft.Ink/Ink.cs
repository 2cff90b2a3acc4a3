// Stand-in for Microsoft.Ink (the Tablet PC ink and handwriting recognition library), which no registry serves.
// Ink data loads for real; the handwriting recognizer is part of the operating system and cannot be had here, so
// a recognizer context answers every request, in the background like the real one, with ProcessFailed.
using System;
using System.IO;
using System.Threading;
using System.Windows.Ink;

namespace Microsoft.Ink
{
    public class Ink : IDisposable
    {
        public Ink()
        {
            Strokes = new Strokes(this, new StrokeCollection());
        }

        public Strokes Strokes { get; private set; }

        /// <summary>
        /// Loads strokes saved in ink serialized format, replacing the ones held.
        /// </summary>
        public void Load(byte[] inkdata)
        {
            using (MemoryStream stream = new MemoryStream(inkdata))
            {
                Strokes = new Strokes(this, new StrokeCollection(stream));
            }
        }

        /// <summary>
        /// The strokes here are managed objects, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Strokes
    {
        internal Strokes(Ink ink, StrokeCollection strokes)
        {
            Ink = ink;
            Items = strokes;
        }

        /// <summary>
        /// The Ink object that holds these strokes.
        /// </summary>
        public Ink Ink { get; private set; }

        internal StrokeCollection Items { get; private set; }
    }

    public class Recognizers
    {
        /// <summary>
        /// The recognizer for the language (LCID); here one that has no recognition engine behind it.
        /// </summary>
        public Recognizer GetDefaultRecognizer(int languageId)
        {
            return new Recognizer();
        }
    }

    public class Recognizer
    {
        public RecognizerContext CreateRecognizerContext()
        {
            return new RecognizerContext();
        }
    }

    public class RecognizerContext : IDisposable
    {
        public Strokes Strokes { get; set; }

        public event RecognizerContextRecognitionWithAlternatesEventHandler RecognitionWithAlternates;

        /// <summary>
        /// Returns at once; the answer comes through RecognitionWithAlternates on a pool thread, carrying
        /// customData back. With no recognition engine it reports ProcessFailed and no result.
        /// </summary>
        public void BackgroundRecognizeWithAlternates(object customData)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                RecognizerContextRecognitionWithAlternatesEventHandler handler = RecognitionWithAlternates;
                if (handler != null)
                    handler(this, new RecognizerContextRecognitionWithAlternatesEventArgs(
                        customData, null, RecognitionStatus.ProcessFailed));
            });
        }

        /// <summary>
        /// With no recognition engine there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public delegate void RecognizerContextRecognitionWithAlternatesEventHandler(object sender,
        RecognizerContextRecognitionWithAlternatesEventArgs e);

    public class RecognizerContextRecognitionWithAlternatesEventArgs : EventArgs
    {
        public RecognizerContextRecognitionWithAlternatesEventArgs(object customData, RecognitionResult result,
            RecognitionStatus recognitionStatus)
        {
            CustomData = customData;
            Result = result;
            RecognitionStatus = recognitionStatus;
        }

        public object CustomData { get; private set; }
        public RecognitionResult Result { get; private set; }
        public RecognitionStatus RecognitionStatus { get; private set; }
    }

    /// <summary>
    /// What an engine read from the ink; with no engine here none is made.
    /// </summary>
    public class RecognitionResult
    {
        public RecognitionAlternate TopAlternate { get; private set; }
    }

    /// <summary>
    /// One reading of the ink; ToString gives its text.
    /// </summary>
    public class RecognitionAlternate
    {
    }

    public enum RecognitionStatus
    {
        NoError,
        ProcessFailed
    }
}
