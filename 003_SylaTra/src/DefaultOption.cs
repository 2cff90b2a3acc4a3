/*
 * Maps a setting name to its default value as a string and reads no stored configuration; a name
 * not listed yields the empty string.
 */
using System;

namespace SylaTra
{
    public class DefaultOption
    {
        public static string GetValue(string name)
        {
            string value = "";
            switch (name)
            {
                // Folder lookups fall back to the empty string if the environment call throws, so
                // the caller gets a string rather than an exception.
                case "DocPath":
                    try
                    {
                        value = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    }
                    catch(Exception)
                    {
                        value = "";
                    }
                    break;
                case "VideoPath":
                    try
                    {
                        value = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                    }
                    catch (Exception)
                    {
                        value = "";
                    }
                    break;
                case "VideoExt":
                    value = "flv";
                    break;
                // Flags are returned as the text true, not as bool values.
                case "HasAudio":
                    value = "true";
                    break;
                case "HasCursor":
                    value = "true";
                    break;
                // Colours are eight-digit hex strings in the #AARRGGBB form that WPF colour
                // parsing accepts.
                case "DefaultRulerBgCol":
                    value = "#7F00FFA7";
                    break;
                case "DefaultRulerBorderCol":
                    value = "#FF0000FF";
                    break;
            }
            return value;
        }
    }
}
