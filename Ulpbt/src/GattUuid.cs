/*
 * Holds two process-wide lookup tables: one maps a name to its BtUuid, the other maps a normalized
 * UUID string back to its name. Both are filled only through AddUuid, either directly or by
 * PopulateFromFile, which reads name/value lines from a text file. Entries are overwritten, so a
 * later entry with the same key wins.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ulpbt
{
    public static class GattUuid
    {
        public static Dictionary<string, BtUuid> UuidByName { get; private set; }
        public static Dictionary<string, string> UuidByNumber { get; private set; }

        static GattUuid()
        {
            UuidByName = new Dictionary<string, BtUuid>();
            UuidByNumber = new Dictionary<string, string>();
        }

        public static void AddUuid(string name, BtUuid value)
        {
            // Indexer assignment replaces an existing key instead of throwing. When a UUID is
            // re-added under a new name, UuidByNumber points to the new name while the old name
            // stays in UuidByName.
            UuidByName[name] = value;
            string uuidString = CleanUuidString(value.ToString());
            UuidByNumber[uuidString] = name;
        }

        public static void PopulateFromFile(string fileName)
        {
            using (StreamReader sr = new StreamReader(fileName))
            {
                String line;
                while ((line = sr.ReadLine()) != null)
                {
                    string trimmedLine = line.Trim();
                    // After trimming, lines starting with '#' and blank lines are skipped.
                    if (!trimmedLine.StartsWith("#") && !trimmedLine.Equals(String.Empty))
                    {
                        char[] delimiters = new char[2] { ':', '=' };
                        string[] keyValuePair = trimmedLine.Split(delimiters);
                        // Splitting on either ':' or '=' must give exactly two parts. "Name=1800"
                        // passes, but "A:B=C" yields three parts and throws.
                        if (keyValuePair.Length != 2)
                        {
                            throw new ArgumentException(String.Format("Invalid format: {0}", trimmedLine));
                        }
                        string key = keyValuePair[0].Trim();
                        string value = keyValuePair[1].Trim();

                        BtUuid uuid;
                        try
                        {
                            uuid = new BtUuid(value);
                        }
                        catch (Exception ex)
                        {
                            // Only the inner message is kept, followed by the untrimmed line that
                            // failed.
                            throw new ArgumentException(String.Format("{0}\n{1}", ex.Message, line));
                        }
                        AddUuid(key, uuid);
                    }
                }
            }
        }

        private static string CleanUuidString(string uuidValue)
        {
            // Strips hex prefixes and dashes so the reverse key has no separators, e.g. "0x1800"
            // becomes "1800"; letter case is left unchanged.
            uuidValue = uuidValue.Replace("0x", String.Empty);
            uuidValue = uuidValue.Replace("0X", String.Empty);
            uuidValue = uuidValue.Replace("-", String.Empty);
            return uuidValue;
        }
    }
}
