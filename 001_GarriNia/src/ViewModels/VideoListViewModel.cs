/*
 * Exposes the video series list held by VideoStore.VideoData through an instance property.
 */
using System.Collections.Generic;
using GarriNia.Services;
using GarriNia.Views;
using GarriNia.ViewModels;

namespace GarriNia.ViewModels
{
    public class VideoListViewModel
    {
        public VideoListViewModel()
        {
        }

        /// <summary>
        /// Evaluated on every read, so a later replacement of VideoData or its Series shows up
        /// here.
        /// </summary>
        public List<VideoSeriesModel> VideoSeriesList => VideoStore.VideoData.Series;

    }
}
