/*
 * Fits a fixed design resolution onto the device screen by letterboxing or pillarboxing. SetData
 * must be called first. It stores both sizes and works out an adjusted resolution that has the
 * device's aspect and contains the design size. UpdateAspect then writes that resolution into the
 * canvas scalers and shrinks camera viewports so that only the design area is drawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace client_unity_utils
{
    public class CameraAspectUtil
    {
        public static int FixedWidth { get; private set; }
        public static int FixedHeight { get; private set; }
        public static int DeviceWidth { get; private set; }
        public static int DeviceHeight { get; private set; }
        public static float FixedAspect { get; private set; }
        public static float DeviceAspect { get; private set; }
        public static int AdjustWidth { get; private set; }
        public static int AdjustHeight { get; private set; }

        public static void SetData(int fixedWidth, int fixedHeight, int deviceWidth, int deviceHeight)
        {
            FixedWidth = fixedWidth;
            FixedHeight = fixedHeight;
            DeviceWidth = deviceWidth;
            DeviceHeight = deviceHeight;
            FixedAspect = ((float)fixedWidth) / ((float)fixedHeight);
            DeviceAspect = ((float)deviceWidth) / ((float)deviceHeight);

            // When the design is at least as wide as the device, width stays fixed and height
            // grows; otherwise height stays near the design height and width grows. For example,
            // 1920x1080 on a 2048x1536 device gives 1920x1440.
            AdjustWidth = Mathf.RoundToInt(FixedAspect >= DeviceAspect ? fixedWidth : fixedHeight * DeviceAspect);
            AdjustHeight = Mathf.RoundToInt(AdjustWidth / DeviceAspect);
        }

        public static void UpdateAspect(List<Camera> sceneCameraList, List<CanvasScaler> scaleList, List<Camera> canvasCameraList)
        {
            var count = 0;
            // A null list is skipped, so any of the three lists can be left out.
            if (scaleList != null)
            {
                count = scaleList.Count;
                for (var i = 0; i < count; i++)
                {
                    scaleList[i].referenceResolution = new Vector2(AdjustWidth, AdjustHeight);
                }
            }

            if (FixedAspect >= DeviceAspect)
            {
                // Share of the adjusted height that lies outside the design height, split evenly
                // above and below: 1440 against 1080 gives 0.25, so viewports get y 0.125 and
                // height 0.75.
                var percentage = (float)(AdjustHeight - FixedHeight) / AdjustHeight;

                if (sceneCameraList != null)
                {
                    count = sceneCameraList.Count;
                    for (var i = 0; i < count; i++)
                    {
                        sceneCameraList[i].rect = new Rect(0, percentage / 2, 1, 1 - percentage);
                    }
                }

                if (canvasCameraList != null)
                {
                    count = canvasCameraList.Count;
                    for (var i = 0; i < count; i++)
                        canvasCameraList[i].rect = new Rect(0, percentage / 2, 1, 1 - percentage);
                }
            }
            else
            {
                // The same split across the width: 1920x1080 on a 2400x1080 device adjusts to 2400
                // wide, which gives 0.2, so viewports get x 0.1 and width 0.8.
                var percentage = (float)(AdjustWidth - FixedWidth) / AdjustWidth;

                if (sceneCameraList != null)
                {
                    count = sceneCameraList.Count;
                    for (var i = 0; i < count; i++)
                        sceneCameraList[i].rect = new Rect(percentage / 2, 0, 1 - percentage, 1);
                }

                if (canvasCameraList != null)
                {
                    count = canvasCameraList.Count;
                    for (var i = 0; i < count; i++)
                        canvasCameraList[i].rect = new Rect(percentage / 2, 0, 1 - percentage, 1);
                }
            }
        }
    }
}
