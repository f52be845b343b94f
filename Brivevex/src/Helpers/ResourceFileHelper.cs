/*
 * Walks a campaign's JSON tree and collects every remote media URL it references: layout audio,
 * then each block's timelines, picking the JSON path by feature_name. Every URL found is marked in
 * dictActiveFiles. When local checking is on and the URL is not in the cache dictionary, it is
 * also queued in filesToDownload with a type label and recorded for this campaign's fileList. The
 * three collections can be passed in and shared across calls, so several campaigns can build one
 * download queue without duplicates; the results come back in a CampaignFileResource.
 */
using System.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Brivevex.Models;

namespace Brivevex.Helpers
{
    class ResourceFileHelper
    {

        public static CampaignFileResource checkCampaignFiles(System.Json.JsonObject targetCampaign)
        {
            // Compares against every cached resource file from BrivevexConfig, but the overload
            // below turns local checking off, so this path only fills dictActiveFiles.
            return ResourceFileHelper.checkCampaignFiles(targetCampaign, BrivevexConfig.GetAllCachedResourceFiles());
        }
        
        public static CampaignFileResource checkCampaignFiles(System.Json.JsonObject targetCampaign, Dictionary<string, string> dictCachedFile)
        {
            // Passes isCheckLocalFile as false, so filesToDownload and the type map stay empty and
            // dictCachedFile is never read.
            return ResourceFileHelper.checkCampaignFiles(targetCampaign, dictCachedFile, false, null, null, null);
        }

        /// <summary>
        /// Null collections are replaced with new ones; passed-in ones are filled in place, which
        /// lets a caller share them across campaigns. For each URL, dictTypeOfRemoteFiles is the
        /// guard that keeps filesToDownload free of duplicates, so the first feature to reach a URL
        /// fixes its type. Each URL must be a non-null string, because the dictionary lookups throw
        /// ArgumentNullException on a null key.
        /// </summary>
        public static CampaignFileResource checkCampaignFiles(System.Json.JsonObject targetCampaign, Dictionary<string, string> dictCachedFile, bool isCheckLocalFile, Dictionary<string, string> dictTypeOfRemoteFiles, Dictionary<string, bool> dictActiveFiles, List<string> filesToDownload)
        {
            if (dictTypeOfRemoteFiles == null)
            {
                dictTypeOfRemoteFiles = new Dictionary<string, string>();
            }

            if (dictActiveFiles == null)
            {
                dictActiveFiles = new Dictionary<string, bool>();
            }

            if (filesToDownload == null)
            {
                filesToDownload = new List<string>();
            }

            // The campaign must carry uuid, layouts, and for each layout blocks with timelines;
            // these are indexed without checks.
            string campaign_uuid = (string)targetCampaign["uuid"];

            // Local to this call, unlike the other collections, so fileList holds only this
            // campaign's uncached URLs, including ones an earlier call already queued.
            Dictionary<string, string> dictRemoteFile = new Dictionary<string, string>();
            int countLayout = targetCampaign["layouts"].Count;

            for (int i = 0; i < countLayout; i++)
            {

                // A layout's audios list takes precedence; audio_src is read only when there is no
                // audios key.
                if (targetCampaign["layouts"][i].ContainsKey("audios"))
                {
                    int countAudio = targetCampaign["layouts"][i]["audios"].Count;
                    for (int j = 0; j < countAudio; j++)
                    {
                        string remoteFile = (string)targetCampaign["layouts"][i]["audios"][j];
                        // Example: if two layouts both name an uncached a.mp3, the first adds it
                        // to the queue, the type map and dictRemoteFile; the second finds it in
                        // all of them and adds nothing.
                        if (isCheckLocalFile == true && !isExistsInCache(dictCachedFile, remoteFile))
                        {
                            if (!dictTypeOfRemoteFiles.ContainsKey(remoteFile))
                            {
                                filesToDownload.Add(remoteFile);
                                dictTypeOfRemoteFiles.Add(remoteFile, "audio");
                            }
                            if (!dictRemoteFile.ContainsKey(remoteFile))
                            {
                                dictRemoteFile.Add(remoteFile, campaign_uuid);
                            }
                        }
                        // Active marking happens whether or not the file is cached, so
                        // dictActiveFiles lists everything the campaign uses.
                        if (!dictActiveFiles.ContainsKey(remoteFile))
                        {
                            dictActiveFiles.Add(remoteFile, true);
                        }
                    }
                }
                else if (targetCampaign["layouts"][i].ContainsKey("audio_src"))
                {
                    string remoteFile = (string)targetCampaign["layouts"][i]["audio_src"];
                    if (isCheckLocalFile == true && !isExistsInCache(dictCachedFile, remoteFile))
                    {
                        if (!dictTypeOfRemoteFiles.ContainsKey(remoteFile))
                        {
                            filesToDownload.Add(remoteFile);
                            dictTypeOfRemoteFiles.Add(remoteFile, "audio");
                        }
                        if (!dictRemoteFile.ContainsKey(remoteFile))
                        {
                            dictRemoteFile.Add(remoteFile, campaign_uuid);
                        }
                    }
                    if (!dictActiveFiles.ContainsKey(remoteFile))
                    {
                        dictActiveFiles.Add(remoteFile, true);
                    }
                }

                // Every layout must have a blocks array, even when it holds only audio.
                int blocks_count = targetCampaign["layouts"][i]["blocks"].Count;
                for (int j = 0; j < blocks_count; j++)
                {
                    int timelines_count = targetCampaign["layouts"][i]["blocks"][j]["timelines"].Count;

                    for (int x = 0; x < timelines_count; x++)
                    {

                        // Each timeline's jsondata is a JSON string of its own, parsed separately
                        // for every feature.
                        if ((string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "image")
                        {
                            string jsondata = (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["jsondata"];
                            var jsonData = System.Json.JsonValue.Parse(jsondata) as JsonObject;
                            // Skips the timeline when image holds null; otherwise the URL is read
                            // from its o field.
                            if (jsonData["image"] != null)
                            {
                                string remoteFile = (string)jsonData["image"]["o"];
                                if (isCheckLocalFile == true && !isExistsInCache(dictCachedFile, remoteFile))
                                {
                                    if (!dictTypeOfRemoteFiles.ContainsKey(remoteFile))
                                    {
                                        filesToDownload.Add(remoteFile);
                                        dictTypeOfRemoteFiles.Add(remoteFile, "image");
                                    }
                                    if (!dictRemoteFile.ContainsKey(remoteFile))
                                    {
                                        dictRemoteFile.Add(remoteFile, campaign_uuid);
                                    }
                                }
                                if (!dictActiveFiles.ContainsKey(remoteFile))
                                {
                                    dictActiveFiles.Add(remoteFile, true);
                                }
                            }
                        }
                        else if ((string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "video")
                        {
                            string jsondata = (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["jsondata"];
                            var jsonData = System.Json.JsonValue.Parse(jsondata) as JsonObject;
                            // Video, animation and pdf timelines all keep their single URL in src.
                            string remoteFile = (string)jsonData["src"];
                            if (isCheckLocalFile == true && !isExistsInCache(dictCachedFile, remoteFile))
                            {
                                if (!dictTypeOfRemoteFiles.ContainsKey(remoteFile))
                                {
                                    filesToDownload.Add(remoteFile);
                                    dictTypeOfRemoteFiles.Add(remoteFile, "video");
                                }
                                if (!dictRemoteFile.ContainsKey(remoteFile))
                                {
                                    dictRemoteFile.Add(remoteFile, campaign_uuid);
                                }
                            }
                            if (!dictActiveFiles.ContainsKey(remoteFile))
                            {
                                dictActiveFiles.Add(remoteFile, true);
                            }
                        }
                        else if ((string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "slideshow")
                        {
                            string jsondata = (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["jsondata"];
                            var jsonData = System.Json.JsonValue.Parse(jsondata) as JsonObject;
                            // Every slideshow entry is a separate image URL, labeled image like
                            // single images.
                            for (int k = 0; k < jsonData["slideshow"].Count; k++)
                            {
                                string remoteFile = (string)jsonData["slideshow"][k]["src"];
                                if (isCheckLocalFile == true && !isExistsInCache(dictCachedFile, remoteFile))
                                {
                                    if (!dictTypeOfRemoteFiles.ContainsKey(remoteFile))
                                    {
                                        filesToDownload.Add(remoteFile);
                                        dictTypeOfRemoteFiles.Add(remoteFile, "image");
                                    }
                                    if (!dictRemoteFile.ContainsKey(remoteFile))
                                    {
                                        dictRemoteFile.Add(remoteFile, campaign_uuid);
                                    }
                                }
                                if (!dictActiveFiles.ContainsKey(remoteFile))
                                {
                                    dictActiveFiles.Add(remoteFile, true);
                                }
                            }

                        }
                        else if ((string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "animation")
                        {
                            string jsondata = (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["jsondata"];
                            var jsonData = System.Json.JsonValue.Parse(jsondata) as JsonObject;
                            string remoteFile = (string)jsonData["src"];
                            if (isCheckLocalFile == true && !isExistsInCache(dictCachedFile, remoteFile))
                            {
                                if (!dictTypeOfRemoteFiles.ContainsKey(remoteFile))
                                {
                                    filesToDownload.Add(remoteFile);
                                    dictTypeOfRemoteFiles.Add(remoteFile, "animation");
                                }
                                if (!dictRemoteFile.ContainsKey(remoteFile))
                                {
                                    dictRemoteFile.Add(remoteFile, campaign_uuid);
                                }
                            }
                            if (!dictActiveFiles.ContainsKey(remoteFile))
                            {
                                dictActiveFiles.Add(remoteFile, true);

                            }
                        }
                        else if ((string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "video_program")
                        {
                            string jsondata = (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["jsondata"];
                            var jsonData = System.Json.JsonValue.Parse(jsondata) as JsonObject;
                            // Here each entry of the videoprogram array is the URL string itself,
                            // not an object with src.
                            for (int k = 0; k < jsonData["videoprogram"].Count; k++)
                            {
                                string remoteFile = (string)jsonData["videoprogram"][k];
                                if (isCheckLocalFile == true && !isExistsInCache(dictCachedFile, remoteFile))
                                {
                                    if (!dictTypeOfRemoteFiles.ContainsKey(remoteFile))
                                    {
                                        filesToDownload.Add(remoteFile);
                                        dictTypeOfRemoteFiles.Add(remoteFile, "video");
                                    }
                                    if (!dictRemoteFile.ContainsKey(remoteFile))
                                    {
                                        dictRemoteFile.Add(remoteFile, campaign_uuid);
                                    }
                                }
                                if (!dictActiveFiles.ContainsKey(remoteFile))
                                {
                                    dictActiveFiles.Add(remoteFile, true);
                                }

                            }

                        }
            else if ((string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "marquee" || (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "message" ||
                (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "htmleditor" || (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "weather_forecast"
          || (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "building_directory" || (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "meeting_room"
          || (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "datetime" || (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "rssfeed_scrolling")

                        {
                            string jsondata = (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["jsondata"];
                            var jsonData = System.Json.JsonValue.Parse(jsondata) as JsonObject;
                            

                            // fontObject.file is read only when the parsed object holds a
                            // fontObject with a file (a default font leaves fontObject null).
                            if (jsonData.ContainsKey("fontObject") && jsonData["fontObject"] != null && jsonData["fontObject"].ContainsKey("file"))
                            {
                                string remoteFile = (string)jsonData["fontObject"]["file"];
                                if (isCheckLocalFile == true && !isExistsInCache(dictCachedFile, remoteFile))
                                {
                                    if (!dictTypeOfRemoteFiles.ContainsKey(remoteFile))
                                    {
                                        filesToDownload.Add(remoteFile);
                                        dictTypeOfRemoteFiles.Add(remoteFile, "font");
                                    }
                                    if (!dictRemoteFile.ContainsKey(remoteFile))
                                    {
                                        dictRemoteFile.Add(remoteFile, campaign_uuid);
                                    }
                                }
                                if (!dictActiveFiles.ContainsKey(remoteFile))
                                {
                                    dictActiveFiles.Add(remoteFile, true);
                                }
                            }
                        }else if ((string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "mixed_playlist")
                        {
                            string jsondata = (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["jsondata"];
                            var jsonData = System.Json.JsonValue.Parse(jsondata) as JsonObject;
                            if (jsonData["items"] != null)
                            {
                                for (int k = 0; k < jsonData["items"].Count; k++)
                                {
                                    JsonObject item = jsonData["items"][k] as JsonObject;
                                    Console.WriteLine("ITEM : " + (k + 1) + ", FOR TYPE: " + (string)item["type"]);
                                    string remoteFile = null;
                                    // Only image and video items carry a file; any other type
                                    // leaves remoteFile null and is skipped below.
                                    if ((string)item["type"] == "image")
                                    {
                                       remoteFile = (string)item["src"];
                                    }
                                    else if ((string)item["type"] == "video")
                                    {
                                        remoteFile = (string)item["src"];
                                    }
                                    Console.WriteLine("   - Remote URL: "+remoteFile);
                                    if(remoteFile == null)
                                        continue;
                                    if (isCheckLocalFile == true && !isExistsInCache(dictCachedFile, remoteFile))
                                    {
                                        Console.WriteLine("   - CHECKING LOCAL FILE AND IT IS IS NOT IN CACHED");
                                        if (!dictTypeOfRemoteFiles.ContainsKey(remoteFile))
                                        {
                                            filesToDownload.Add(remoteFile);
                                            // The item's own type string is stored, so it is image
                                            // or video here.
                                            dictTypeOfRemoteFiles.Add(remoteFile, (string)item["type"]);
                                        }
                                        if (!dictRemoteFile.ContainsKey(remoteFile))
                                        {
                                            dictRemoteFile.Add(remoteFile, campaign_uuid);
                                        }
                                    }
                                    else {
                                        Console.WriteLine("   - IT IS ALREADY IN CACHED");
                                    }
                                    // Null URLs never get this far, because of the continue above.
                                    if (!dictActiveFiles.ContainsKey(remoteFile))
                                    {
                                        dictActiveFiles.Add(remoteFile, true);
                                    }

                                }
                            }
                            
                        }
                        else if ((string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["feature_name"] == "pdf")
                        {
                            string jsondata = (string)targetCampaign["layouts"][i]["blocks"][j]["timelines"][x]["jsondata"];
                            var jsonData = System.Json.JsonValue.Parse(jsondata) as JsonObject;
                            // Single-document feature; its src is labeled pdf.
                            string remoteFile = (string)jsonData["src"];
                            if (isCheckLocalFile == true && !isExistsInCache(dictCachedFile, remoteFile))
                            {
                                if (!dictTypeOfRemoteFiles.ContainsKey(remoteFile))
                                {
                                    filesToDownload.Add(remoteFile);
                                    dictTypeOfRemoteFiles.Add(remoteFile, "pdf");
                                }
                                if (!dictRemoteFile.ContainsKey(remoteFile))
                                {
                                    dictRemoteFile.Add(remoteFile, campaign_uuid);
                                }
                            }
                            if (!dictActiveFiles.ContainsKey(remoteFile))
                            {
                                dictActiveFiles.Add(remoteFile, true);

                            }
                        }
                    }
                }
            }

            // Copies the keys of dictRemoteFile into a list, one entry per URL.
            List<string> fileList = new List<string>();
            foreach (KeyValuePair<string, string> pair in dictRemoteFile)
            {
                fileList.Add(pair.Key);
            }

            // The returned collections are the same instances that were passed in, or the ones
            // created at the top.
            return new CampaignFileResource
            {
                campaign_uuid = campaign_uuid,
                dictActiveFiles = dictActiveFiles,
                dictTypeOfRemoteFiles = dictTypeOfRemoteFiles,
                filesToDownload = filesToDownload,
                fileList = fileList
            };
        }

        /// <summary>
        /// A plain key lookup on the remote URL; dictCachedFile must not be null when local
        /// checking is on, and values are not examined.
        /// </summary>
        private static Boolean isExistsInCache(Dictionary<string, string> dictCachedFile, string remoteFile)
        {
            if (dictCachedFile.ContainsKey(remoteFile))
            {

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
