/*
 * Serializes a list of AssetModel objects to an XML file and reads such lists back with
 * XmlSerializer, reporting every failure in a WPF message box instead of throwing. The two loaders
 * differ only in what they return: a bare list, which is empty on failure, or the list paired with
 * the file's name, where both are null on failure.
 */
using CydeVio.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace CydeVio.Map3DTools
{
    public class XMLManager
    {
        // Save a list of AssetModel objects to an XML file
        public static void SaveAssetsToXml(string filePath, List<AssetModel> assets)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<AssetModel>));

                // StreamWriter created this way overwrites an existing file at the path rather
                // than appending to it.
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    serializer.Serialize(writer, assets);
                }

                // The success message appears only once serialization and the closing of the
                // writer have both completed without an exception.
                System.Windows.Forms.MessageBox.Show("Assets saved successfully.");
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error saving assets: " + ex.Message);
            }
        }

        // Load a list of AssetModel objects from an XML file
        public static List<AssetModel> LoadAssetsFromXml(string filePath)
        {
            try
            {

                XmlSerializer serializer = new XmlSerializer(typeof(List<AssetModel>));

                using (StreamReader reader = new StreamReader(filePath))
                {
                    return (List<AssetModel>)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error loading assets: " + ex.Message);
                return new List<AssetModel>(); // Return an empty list on failure
            }
        }

        public static (string fileName,List<AssetModel> assetModels)LoadXMLFiles(string filePath)
        {
            try
            {
                using(StreamReader reader = new StreamReader(filePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<AssetModel>));
                    List<AssetModel> assetModels = (List<AssetModel>)serializer.Deserialize(reader);
                    // Only the last path segment is kept, with its extension, so
                    // "C:\\data\\pipes.xml" gives "pipes.xml".
                    string fileName = Path.GetFileName(filePath);
                    return (fileName, assetModels);
                }
            }
            catch (Exception ex)
            {
               System.Windows.Forms.MessageBox.Show("Error loading assets: " + ex.Message);
               // Callers have to check both parts for null, because the failure is never rethrown.
               return (null, null);
            }
        }
    }
}
