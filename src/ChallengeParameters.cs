/*
 * Holds challenge state in static fields that outlive a scene, plus a table of best results keyed
 * by challenge name. CompareRecords keeps two entries per challenge: the best score under the name
 * itself and the best trophy index under the name plus "_Trophy". It picks higher- or
 * lower-is-better from the stored challengeType. SaveRecordsToFile and LoadRecordsFromFile move
 * the whole table to and from a binary file in Unity's persistent data folder.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;

public static class ChallengeParameters
{
    public static string challengeName;
    public static Dictionary<string, float> challengeStageRecords = new Dictionary<string, float>();
    public static int challengeDoorNumber;

    public static ChallengeManager.ChallengeType challengeType;

    static string filePath = Application.persistentDataPath + "/records.save";

    /// <summary>
    /// Clears the name and door number and sets the type back to Time; the records table is left
    /// untouched.
    /// </summary>
    public static void Reset()
    {
        challengeName = string.Empty;
        challengeDoorNumber = 0;
        challengeType = ChallengeManager.ChallengeType.Time;
    }

    public static void SaveRecordsToFile()
    {
        FileStream stream = File.Create(filePath);
        BinaryWriter writer = new BinaryWriter(stream);

        // The layout is an int count, then for each entry a length-prefixed string key and a
        // 4-byte float, read back in the same order by LoadRecordsFromFile.
        writer.Write(challengeStageRecords.Count);
        foreach (KeyValuePair<string, float> pair in challengeStageRecords)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }
        writer.Flush();
        stream.Close();
    }

    public static void LoadRecordsFromFile()
    {
        if (File.Exists(filePath))
        {
            FileStream stream = File.Open(filePath, FileMode.Open);
            BinaryReader reader = new BinaryReader(stream);

            try
            {
                // Entries are read into a fresh dictionary that is swapped in only after all reads
                // succeed, so a truncated file (EndOfStreamException is an IOException) keeps the
                // current records. A repeated key simply overwrites.
                Dictionary<string, float> records = new Dictionary<string, float>();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string key = reader.ReadString();
                    records[key] = reader.ReadSingle();
                }
                challengeStageRecords = records;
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

    //Return true if the new record beats the old record.
    public static bool CompareRecords(float record, float trophy)
    {
        //Record the trophy type.
        if (challengeStageRecords.ContainsKey(challengeName + "_Trophy"))
        {
            // The trophy entry is replaced only when strictly higher, and it is kept even when the
            // score below is not a new record.
            if (trophy > challengeStageRecords[challengeName + "_Trophy"])
            {
                challengeStageRecords.Remove(challengeName + "_Trophy");
                challengeStageRecords.Add(challengeName + "_Trophy", trophy);
            }
        }
        else
        {
            challengeStageRecords.Add(challengeName + "_Trophy", trophy);
        }

        //Record the score achieved.
        if (challengeStageRecords.ContainsKey(challengeName))
        {
            // An existing score is replaced only when strictly better, and a tie returns false in
            // both branches.
            switch (challengeType)
            {
                //Return if record is greater.
                case ChallengeManager.ChallengeType.Score:
                case ChallengeManager.ChallengeType.Survival:
                    if (record > challengeStageRecords[challengeName])
                    {
                        challengeStageRecords.Remove(challengeName);
                        challengeStageRecords.Add(challengeName, record);
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                //Return if record is lesser.
                case ChallengeManager.ChallengeType.Time:
                case ChallengeManager.ChallengeType.Target:
                    if (record < challengeStageRecords[challengeName])
                    {
                        challengeStageRecords.Remove(challengeName);
                        challengeStageRecords.Add(challengeName, record);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                    
                default:
                    return false;
            }
        }
        else
        {
            // The first result under a challenge name always counts as a new record.
            challengeStageRecords.Add(challengeName, record);
            return true;
        }
    }
}
