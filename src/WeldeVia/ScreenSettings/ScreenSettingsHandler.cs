/*
 * Sizes the main window either to a configured DSC size or by scaling the view model's default
 * sizes down to fit the screen. Both UpdateSizeScreen overloads branch on IsDscSize. One writes
 * its results into ref Size values; the other sets a Window's size directly and then also rescales
 * for system DPI. Configured and default sizes pass through ComputePreferedSize, which caps them
 * to the work area. Margins come from the WidthMargin and HeightMargin app settings, doubled to
 * cover both sides.
 */
using System;
using System.Configuration;
using System.Windows;

using STUIMvvmCommon.UI;
using STUICore.Logging;

namespace WeldeVia.ScreenSettings
{
    public static class ScreenSettingsHandler
    {
        public static void UpdateSizeScreen(IMainWindowViewModel mainWindowViewModel, ref Size minSize, ref Size defaultSize)
        {
            if (mainWindowViewModel.IsDscSize)
            {
                Size dscSize = GetDscSize();
                // Min and default sizes both receive the same DSC size.
                minSize.Width = defaultSize.Width = dscSize.Width;
                minSize.Height = defaultSize.Height = dscSize.Height;
            }
            else
            {
                CalcWindowRatio(mainWindowViewModel, ref minSize, ref defaultSize);
            }
        }

        public static void UpdateSizeScreen(ref Window mainWindowModel, IMainWindowViewModel mainWindowViewModel)
        {
            if (mainWindowViewModel.IsDscSize)
            {
                Size dscSize = GetDscSize();
                mainWindowModel.Width = dscSize.Width;
                mainWindowModel.Height = dscSize.Height;
            }
            else
            {
                CalcWindowRatio(ref mainWindowModel, mainWindowViewModel);
            }
        }

        /// <summary>
        /// Retrieve DSC size from Settings (defaultvalue 1024 x 768)
        /// </summary>
        /// <returns>Size.</returns>
        public static Size GetDscSize()
        {
            Size dscSize = new Size();
            dscSize.Width = GetSizeFromSettings("dscWidth", 1024);
            dscSize.Height = GetSizeFromSettings("dscHeight", 768);

            // Caps the configured size to the work area; for example, 1024x768 on a 1000x700 work
            // area becomes 1000x700.
            ComputePreferedSize(ref dscSize);
            return dscSize;
        }

        private static Size GetPreferedSize(Size currentSize)
        {
            Size defaultSize = new Size();
            defaultSize.Width = currentSize.Width;
            defaultSize.Height = currentSize.Height;

            ComputePreferedSize(ref defaultSize);

            return defaultSize;
        }

        public static Size GetPreferedSize(Window currentWindow)
        {
            Size defaultSize = new Size();
            defaultSize.Width = currentWindow.Width;
            defaultSize.Height = currentWindow.Height;

            ComputePreferedSize(ref defaultSize);

            return defaultSize;
        }

        /// <summary>
        /// A missing setting gives null, which TryParse rejects, so the default is returned;
        /// parsing uses the current culture's number format.
        /// </summary>
        private static double GetSizeFromSettings(string appSettingsKey, double defaultValue)
        {
            var dscHeightString = ConfigurationManager.AppSettings[appSettingsKey];
            double size;
            if (!double.TryParse(dscHeightString, out size))
            {
                size = defaultValue;
            }

            return size;
        }

        /// <summary>
        /// if Configured size doesn't fit current screen size, reduce size to screen current size.
        /// If screen height is <= 600, the configured size is kept as is.
        /// </summary>
        /// <param name="defaultSize">Size configured.</param>
        private static void ComputePreferedSize(ref Size defaultSize)
        {
            if (System.Windows.SystemParameters.PrimaryScreenHeight <= 600)
            {
                return;
            }

            var currentWorkingArea = SystemParameters.WorkArea;
            // Height and width are capped independently, so the aspect ratio is not kept:
            // 1920x1080 on a 1366x728 work area becomes 1366x728.
            if (currentWorkingArea.Height < defaultSize.Height)
            {
                defaultSize.Height = SystemParameters.WorkArea.Height;
            }

            if (SystemParameters.WorkArea.Width < defaultSize.Width)
            {
                defaultSize.Width = SystemParameters.WorkArea.Width;
            }
        }
        /// <summary>
        /// Computes a shrink factor per axis as the usable space (preferred size minus both
        /// margins) divided by the default size, and leaves it at 1 when the default already fits.
        /// Example: default 1280x800, work area 1366x728, margins 10 and 20 give a preferred size
        /// of 1280x728. Width 1260/1280 gives 0.984 and height 688/800 gives 0.86.
        /// </summary>
        private static void CalcWindowRatio(IMainWindowViewModel mainWindow, ref Size minSize, ref Size defaultSize)
        {
            Size mainWindowSize = new Size();
            mainWindowSize.Height = mainWindow.DefaultMainWindowHeight;
            mainWindowSize.Width = mainWindow.DefaultMainWindowWidth;


            Size preferedSize = GetPreferedSize(mainWindowSize);
            double ratioWidth = 1;
            double ratioHeight = 1;

            double totalWidthMargin = 0;
            double totalHeightMargin = 0;

            // int.Parse throws on a missing or non-integer setting. If the width parses but the
            // height fails, the width margin keeps its value and the height margin stays 0.
            try
            {
                totalWidthMargin = int.Parse(ConfigurationManager.AppSettings["WidthMargin"]) * 2;
                totalHeightMargin = int.Parse(ConfigurationManager.AppSettings["HeightMargin"]) * 2;
            }
            catch (Exception)
            {
                UILoger.Log("Fail get margin", LogLevelEnum.Warn);
            }

            if (preferedSize.Width - totalWidthMargin < mainWindow.DefaultMainWindowWidth)
            {
                ratioWidth = (preferedSize.Width - totalWidthMargin) / mainWindow.DefaultMainWindowWidth;
            }

            if (preferedSize.Height - totalHeightMargin < mainWindow.DefaultMainWindowHeight)
            {
                ratioHeight = (preferedSize.Height - totalHeightMargin) / mainWindow.DefaultMainWindowHeight;
            }

            // On a landscape screen the smaller ratio below 1 is applied to all four sizes, so the
            // window shrinks uniformly. If neither ratio is below 1, the sizes keep the values the
            // caller passed in.
            if (System.Windows.SystemParameters.PrimaryScreenWidth > System.Windows.SystemParameters.PrimaryScreenHeight)
            {
                if (ratioWidth < ratioHeight && ratioWidth < 1)
                {
                    AssignRatio(mainWindow, ratioWidth, 1, ref minSize, ref defaultSize);
                }
                else if (ratioHeight < ratioWidth && ratioHeight < 1)
                {
                    AssignRatio(mainWindow, ratioHeight, 1, ref minSize, ref defaultSize);
                }
            }
            else
            {
                // On a portrait or square screen the height ratio is always applied, even when it
                // is 1, which sets both sizes to the view model's defaults.
                AssignRatio(mainWindow, ratioHeight, 1, ref minSize, ref defaultSize);
            }
        }

        /// <summary>
        /// Scales the default and minimum sizes by the product of both factors; Math.Abs keeps the
        /// results non-negative if margins larger than the preferred size make the ratio negative.
        /// </summary>
        private static void AssignRatio(IMainWindowViewModel mainWindow, double rationDefined, double rationSize, ref Size minSize, ref Size defaultSize)
        {
            defaultSize.Width = Math.Abs(mainWindow.DefaultMainWindowWidth * rationDefined * rationSize);
            defaultSize.Height = Math.Abs(mainWindow.DefaultMainWindowHeight * rationDefined * rationSize);

            minSize.Width = Math.Abs(mainWindow.DefaultMainWindowMinWidth * rationDefined * rationSize);
            minSize.Height = Math.Abs(mainWindow.DefaultMainWindowMinHeight * rationDefined * rationSize);
        }

        /// <summary>
        /// Applies the same scaling directly to the window's width, height and minimum sizes,
        /// logging the width before and after.
        /// </summary>
        private static void AssignRatio(ref Window mainWindow, IMainWindowViewModel mainWindowViewModel, double rationDefined, double rationSize)
        {
            UILoger.Log("Width Before : " + mainWindow.Width);
            mainWindow.Width = mainWindowViewModel.DefaultMainWindowWidth * rationDefined * rationSize;
            UILoger.Log("Width after aplying ratio : " + mainWindow.Width);
            mainWindow.MinWidth = mainWindowViewModel.DefaultMainWindowMinWidth * rationDefined * rationSize;
            mainWindow.Height = mainWindowViewModel.DefaultMainWindowHeight * rationDefined * rationSize;
            mainWindow.MinHeight = mainWindowViewModel.DefaultMainWindowMinHeight * rationDefined * rationSize;
        }

        /// <summary>
        /// Makes the same ratio choice as the Size-based overload, without the landscape check, and
        /// then does a second pass for DPI.
        /// </summary>
        private static void CalcWindowRatio(ref Window mainWindow, IMainWindowViewModel mainWindowViewModel)
        {
            float referenceDPI = 96;

            Size mainWindowSize = new Size();
            mainWindowSize.Height = mainWindowViewModel.DefaultMainWindowHeight;
            mainWindowSize.Width = mainWindowViewModel.DefaultMainWindowWidth;


            Size preferedSize = GetPreferedSize(mainWindowSize);
            double ratioWidth = 1;
            double ratioHeight = 1;

            double totalWidthMargin = 0;
            double totalHeightMargin = 0;

            try
            {
                totalWidthMargin = int.Parse(ConfigurationManager.AppSettings["WidthMargin"]) * 2;
                totalHeightMargin = int.Parse(ConfigurationManager.AppSettings["HeightMargin"]) * 2;
            }
            catch (Exception)
            {
                UILoger.Log("Fail get margin", LogLevelEnum.Warn);
            }

            if (preferedSize.Width - totalWidthMargin < mainWindowViewModel.DefaultMainWindowWidth)
            {
                ratioWidth = (preferedSize.Width - totalWidthMargin) / mainWindowViewModel.DefaultMainWindowWidth;
            }

            if (preferedSize.Height - totalHeightMargin < mainWindowViewModel.DefaultMainWindowHeight)
            {
                ratioHeight = (preferedSize.Height - totalHeightMargin) / mainWindowViewModel.DefaultMainWindowHeight;
            }

            if (ratioWidth < ratioHeight && ratioWidth < 1)
            {
                AssignRatio(ref mainWindow, mainWindowViewModel, ratioWidth, 1);
            }
            else if (ratioHeight < ratioWidth && ratioHeight < 1)
            {
                AssignRatio(ref mainWindow, mainWindowViewModel, ratioHeight, 1);
            }

            float currentDPI;

            // Reads the horizontal DPI of the desktop device context. When it is not 96, the sizes
            // are recomputed from the defaults by 96/DPI, which replaces the earlier fit ratio.
            // For example, 144 DPI gives 0.667, so a 1280-wide default becomes about 853.
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            currentDPI = g.DpiX;

            // 96 DPI = 100 % scaling 150 % for 4K (144 dpi)
            if (currentDPI != referenceDPI && currentDPI != 0)
            {
                ratioWidth = referenceDPI / currentDPI;
                UILoger.Log("DPI ration applicated : " + ratioWidth);

                if (currentDPI != 0)
                {
                    AssignRatio(ref mainWindow, mainWindowViewModel, ratioWidth, 1);
                }

                // Runs only when a DPI rescale was applied.
                STUIViews.MainWindow.GetInstance().WindowNormalState();
            }
        }
    }
}
