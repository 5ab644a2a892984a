/*
 * Keeps the app's video and series lists in the static VideoData, loading them first from the
 * local database and then merging updates from the web API. LoadVideos runs that sequence: it
 * reads the stored copy, calls LoadFromApi when the device is online, fills in missing thumbnails,
 * drops expired videos from memory and the database, and sorts the series by priority. LoadFromApi
 * asks only for changes since the stored LastUpdatedDate, writes the response to the database and
 * merges new videos over cached ones by key. The other requests use the same base address and
 * Basic credentials from secure storage to fetch a signed playback link or sharing text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Net;
using Xamarin.Forms;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Plugin.Multilingual;
using GarriNia.Helpers;

namespace GarriNia {
    public static class VideoStore {
        private static DatabaseAccessor database = new DatabaseAccessor();
        public static TrainingVideoSeriesResponseData VideoData;
        /// <summary>
        /// Read afresh on each access, so GARRINIA_API_URL overrides the default. The trailing
        /// slash makes relative request paths append to the address instead of replacing its last
        /// segment.
        /// </summary>
        private static Uri baseAddress { get {
                return new Uri(Environment.GetEnvironmentVariable("GARRINIA_API_URL") ?? "https://www.videoportal.example/api/");
            }
        }

        public static async Task<bool> LoadVideos() {
            bool success = true;
            if(VideoData == null) {
                VideoData = new TrainingVideoSeriesResponseData();
            }
            //get from storage first
            VideoData = database.GetVideoData();
            //then get from api
            if(DependencyService.Get<IInfoService>().HasNetworkConnection()) {
                // Any exception from the request, including the rethrown WebException from
                // LoadFromApi, only turns into false, so the stored copy stays in use.
                try {
                    success = await LoadFromApi();
                } catch (Exception) {
                    success = false;
                }
            } else {
                // Offline counts as a failure, but the stored videos still go through the cleanup
                // below.
                success = false;
            }
            //finally remove expired videos
            for(int i = 0;i < VideoData.Videos.Count;i++) {
                VideoModel vid = VideoData.Videos[i];
                // With no image from the API, the thumbnail address is built from the video key.
                if(vid.image == null || vid.image == "") {//assume thumbnail exists in jwplatform
                    vid.imageSrc = ImageSource.FromUri(new Uri("http://content.jwplatform.com/thumbs/" + vid.key + "-480.jpg"));
                    // Drops any disk-cached image for that source, so the thumbnail is fetched
                    // again.
                    await CachedImage.InvalidateCache(vid.imageSrc,CacheType.Disk,true);
                }
                // Expiry is compared with local time, and an expired video is removed from the
                // database and from the list.
                if(vid.expiresDate < DateTime.Now) {
                    database.DeleteVideo(vid);
                    VideoData.Videos.Remove(vid);
                    // Steps back so the item that shifted into slot i is checked too: with [A,B]
                    // and A expired, B moves to index 0 and would otherwise be skipped.
                    i--;
                }
            }
            //order by assignment
            VideoData.Series = VideoData.Series.OrderBy(s => s.MediaSeriesPriorityPosition).ToList();

            // The result reflects only the API step; the cleanup above cannot make it false.
            return success;
        }

        private static async Task<bool> LoadFromApi() {
            HttpClientHandler handler = new HttpClientHandler();

            var success = true;
            // A new client is made and disposed on each call.
            using(HttpClient client = new HttpClient(handler)) {
                client.BaseAddress = baseAddress;

                try {
                    // The API takes the language as a numeric LCID built from the app's current
                    // two-letter language name.
                    CultureInfoExtended culture = new CultureInfoExtended(CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName);
                    var requestUrl = "TechTipVideos/data?langCode=" + culture.LCID;
                    //get authorization
                    var username = await SecureStorageAccountStore.GetUsername();
                    var password = await SecureStorageAccountStore.GetPassword();
                    // HTTP Basic credentials: "username:password" as UTF-8, Base64-encoded into
                    // the Authorization header.
                    var byteArray = Encoding.UTF8.GetBytes(username + ":" + password);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    // With no earlier login, a slow first download gets 60 seconds. Later calls
                    // get 10 seconds, and a timeout then counts as success in the
                    // TaskCanceledException handler below.
                    if (Settings.LastLoginDate == string.Empty)
                        client.Timeout = TimeSpan.FromSeconds(60);
                    else
                        client.Timeout = TimeSpan.FromSeconds(10);
                    //get videos since last updated date
                    if (Application.Current.Properties.ContainsKey("LastUpdatedDate")) {
                        // The stamp is the round-trip "O" string saved after the last successful
                        // load. It is URL-encoded because it contains characters such as ':'.
                        requestUrl = requestUrl + "&date=" + WebUtility.UrlEncode(Application.Current.Properties["LastUpdatedDate"]?.ToString()??"");
                    }
                    var response = await client.GetAsync(requestUrl);
                    if(response.IsSuccessStatusCode) {
                        var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // Only the first element of the "data" array is used. An empty array
                        // throws here, and LoadVideos turns that into false.
                        var data = convertJson<TrainingVideoSeriesResponseData>(result);
                        List<VideoModel> newVideos = data[0].Videos;
                        foreach(var v in newVideos) {
                            // The playback address uses the video key and the device height
                            // rounded down, for example key-1280.mp4. Android gets https and other
                            // platforms get http.
                            if(Device.OS == TargetPlatform.Android)
                                v.sourceUrl = "https://content.jwplatform.com/videos/" + v.key + "-" + ((int)Constants.DEVICE_HEIGHT) + ".mp4";
                            else//must be http for iOS
                                v.sourceUrl = "http://content.jwplatform.com/videos/" + v.key + "-" + ((int)Constants.DEVICE_HEIGHT) + ".mp4";
                        }
                        // Orphaned videos get the same playback addresses before the whole
                        // response is written to the database.
                        foreach(var v in data[0].OrphanedVideos) {
                            if(Device.OS == TargetPlatform.Android)
                                v.sourceUrl = "https://content.jwplatform.com/videos/" + v.key + "-" + ((int)Constants.DEVICE_HEIGHT) + ".mp4";
                            else//must be http for iOS
                                v.sourceUrl = "http://content.jwplatform.com/videos/" + v.key + "-" + ((int)Constants.DEVICE_HEIGHT) + ".mp4";
                        }
                        //dump cache table
                        database.DumpVideoData(data[0]);
                        //remove any videos which are in new data
                        AddRangeToVideos(newVideos);
                        // Series are replaced outright, while videos are merged, so stored videos
                        // missing from this response stay.
                        VideoData.Series = data[0].Series;
                        //update last saved date
                        Application.Current.Properties["LastUpdatedDate"] = DateTime.Now.ToString("O");
                        // The stamp is saved only after a successful response, so a failed call
                        // asks again for the same period next time.
                        await Application.Current.SavePropertiesAsync();
                    } else {
                        // The alerts are not awaited, so the method returns false while the
                        // message is still on screen.
                        if((int)response.StatusCode == 401) {//invalid credentials
                            Application.Current.MainPage.DisplayAlert(TranslateExtension.GetTranslationString("Login Failed"), TranslateExtension.GetTranslationString("You have entered an invalid username or password"), TranslateExtension.GetTranslationString("OK"));
                        } else {
                            Application.Current.MainPage.DisplayAlert("API Error", "We are having difficulty reaching our servers. Please try again later. \n\nCode: "+response.StatusCode, TranslateExtension.GetTranslationString("OK"));
                        }
                        success = false;
                    }
                    
                } catch(WebException we) {
                    // The alert is shown, then the error is rethrown as a plain Exception for
                    // LoadVideos to catch.
                    Application.Current.MainPage.DisplayAlert(TranslateExtension.GetTranslationString("Error"), TranslateExtension.GetTranslationString("We experienced an error while trying to log you in"), TranslateExtension.GetTranslationString("OK"));
                    throw new Exception(we.ToString());
                } catch(TaskCanceledException) {
                    // HttpClient reports a timeout as TaskCanceledException. After an earlier
                    // login it is treated as success, so the stored data is used without an alert.
                    if (Settings.LastLoginDate != string.Empty)
                        success = true;
                    else
                        success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Removes at most one stored entry per incoming key and then appends all incoming videos:
        /// stored [A,B] with new [B',C] becomes [A,B',C].
        /// </summary>
        public static void AddRangeToVideos(List<VideoModel> newVideos) {
            //remove any existing videos
            foreach(var v in newVideos) {
                var i = VideoData.Videos.FindIndex(vid => vid.key == v.key);
                if (i >= 0) {
                    VideoData.Videos.RemoveAt(i);
                }
            }
            //add range
            VideoData.Videos.AddRange(newVideos);
        }

        /// <summary>
        /// Any failure, including an empty link list, a bad status or a timeout, reaches the caller
        /// as "Video Unavailable".
        /// </summary>
        public static async Task<string> GetSecureUrl(string key) {
            string result = "";

            HttpClientHandler handler = new HttpClientHandler();
            using(HttpClient client = new HttpClient(handler)) {
                client.BaseAddress = baseAddress;
                try {
                    
                    // The width parameter is the usable screen height rounded up, so 667.2 is sent
                    // as 668.
                    var requestUrl = "TechTipVideos/link?key=" + key + "&width=" + (int)Math.Ceiling(Constants.usableScreenHeight);

                    //get authorization
                    var username = await SecureStorageAccountStore.GetUsername();
                    var password = await SecureStorageAccountStore.GetPassword();
                    var byteArray = Encoding.UTF8.GetBytes(username + ":" + password);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                    client.Timeout = TimeSpan.FromSeconds(15);
                    var response = await client.GetAsync(requestUrl);
                    if(response.IsSuccessStatusCode) {
                        var res = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var data = convertJson<string>(res);
                        if(data.Count > 0) {
                            // The first string in the response's "data" array is taken as the
                            // signed link.
                            result = data[0]; //should always only be one
                        } else {
                            throw new Exception("Failed to sign video URL");
                        }


                    } else {
                        throw new Exception("Video Unavailable");
                    }
                } catch(Exception) {
                    throw new Exception("Video Unavailable");
                }

                return result;
            }
        }

        /// <summary>
        /// No timeout is set here, so HttpClient's default applies. A non-success status returns an
        /// empty ShareVideoData whose properties are null.
        /// </summary>
        public static async Task<ShareVideoData> GetDataForSharing(int videoId) {
            HttpClientHandler handler = new HttpClientHandler();
            ShareVideoData shareData = new ShareVideoData();
            using (HttpClient client = new HttpClient(handler)) {
                client.BaseAddress = baseAddress;
                try {
                    var requestUrl = "TechTipVideos/shareData?videoId=" + videoId;

                    //get authorization
                    var username = await SecureStorageAccountStore.GetUsername();
                    var password = await SecureStorageAccountStore.GetPassword();
                    var byteArray = Encoding.UTF8.GetBytes(username + ":" + password);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                    var response = await client.GetAsync(requestUrl);
                    if (response.IsSuccessStatusCode) {
                        string res = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        List<ShareVideoData> data = convertJson<ShareVideoData>(res);
                        // An empty "data" array throws here instead of returning the empty object.
                        shareData = data[0];
                    }
                } catch (Exception e) {
                    throw e;
                }

                return shareData;
            }
        }
        /// <summary>
        /// Keeps the series order, casts each id to int and matches it against loaded videos by id.
        /// </summary>
        public static List<VideoModel> GetVideosInSeries(VideoSeriesModel series) {
            List<VideoModel> vids = new List<VideoModel>();
            try {
                foreach(var id in series.MediaSeriesVideoIds) {
                    var vid = VideoData.Videos.FirstOrDefault(v => v.id == (int)id);
                    if(vid != null)//expired videos are dropped from Videos, not from their series
                        vids.Add(vid);
                }
            } catch(Exception e) {
                throw e;
            }
            return vids;
        }

        /// <summary>
        /// Writes to the database only; the in-memory list is not touched here.
        /// </summary>
        public static void SaveVideo(VideoModel video) {
            database.SaveVideo(video);
        }

        /// <summary>
        /// Files are deleted first, while the list still says which videos were downloaded.
        /// </summary>
        public static void ClearData() {
            //delete all downloads on file system
            foreach(VideoModel video in VideoData.Videos) {
                if(video.IsDownloaded)
                    DependencyService.Get<IFileSystemManager>().DeleteVideo(video);
            }
            VideoData.Videos.Clear();
            VideoData.Series.Clear();
            VideoData.OrphanedVideos.Clear();
            database.ClearAllTables();
            // Removing the stamp makes the next LoadFromApi request the full data set with no date
            // filter.
            if(Application.Current.Properties.ContainsKey("LastUpdatedDate")) {
                Application.Current.Properties.Remove("LastUpdatedDate");
            }
        }

        /// <summary>
        /// Expects a JSON object whose "data" array holds items of type T.
        /// </summary>
        private static List<T> convertJson<T>(string jsonString) {
            JObject itemsObject = JObject.Parse(jsonString);
            var itemsArray = itemsObject.GetValue("data");
            return itemsArray.ToObject<List<T>>();
        }
    }
}
