/*
 * Holds option values and moves them to and from a binary options file in the persistent data
 * folder. CreateSaveGameObject builds a filled instance and SaveOptions writes its five fields.
 * LoadOptions reads them back into the instance it is called on, then applies the sound multiplier
 * and the screen resolution.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's options, kept in GlobalVars.save and written to the options file.
/// </summary>
[Serializable]
public class Save
{
    public float MusicMultiplier = 1;

    private bool fullscreen;
    private int resWidth;
    private int resHeight;
    private float sfxMultiplier = 1;

    static string filePath = Application.persistentDataPath + "/options.save";

    /// <summary>
    /// Returns a new Save and leaves the instance it is called on unchanged.
    /// </summary>
    public Save CreateSaveGameObject(bool fullscreen, int resWidth, int resHeight, float musicMultiplier, float sfxMultiplier)
    {
        Save save = new Save();
        save.fullscreen = fullscreen;
        save.resWidth = resWidth;
        save.resHeight = resHeight;
        save.MusicMultiplier = musicMultiplier;
        save.sfxMultiplier = sfxMultiplier;
        return save;
    }

    public void SaveOptions(Save save)
    {
        // Overwrites the whole file, in the order LoadOptions reads it back.
        FileStream stream = File.Create(filePath);
        BinaryWriter writer = new BinaryWriter(stream);

        writer.Write(save.fullscreen);
        writer.Write(save.resWidth);
        writer.Write(save.resHeight);
        writer.Write(save.MusicMultiplier);
        writer.Write(save.sfxMultiplier);
        writer.Flush();
        stream.Close();
    }

    /// <summary>
    /// With no options file the defaults stay and nothing is applied.
    /// </summary>
    public void LoadOptions()
    {
        if (File.Exists(filePath))
        {
            FileStream stream = File.Open(filePath, FileMode.Open);
            BinaryReader reader = new BinaryReader(stream);

            // A file shorter than the five values makes a read throw EndOfStreamException, an
            // IOException. Loading then stops, keeping the fields already read and applying
            // nothing.
            try
            {
                fullscreen = reader.ReadBoolean();
                resWidth = reader.ReadInt32();
                resHeight = reader.ReadInt32();
                MusicMultiplier = reader.ReadSingle();
                sfxMultiplier = reader.ReadSingle();
                // AudioManager.instance has to exist by now. The music multiplier is only stored,
                // not applied here.
                AudioManager.instance.SetMultiplier(sfxMultiplier);
                Screen.SetResolution(resWidth, resHeight, fullscreen);
            }
            catch (IOException)
            {
            }
            finally
            {
                stream.Close();
            }
        }
    }
}
