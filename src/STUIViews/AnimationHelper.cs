// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ViewBase = STUIMvvmCommon.View.ViewBase;
using MessageBoxResult = STUIMvvmCommon.Service.MessageBoxResult;
using MessageBoxButton = STUIMvvmCommon.Service.MessageBoxButton;
using CancelEventArgs = STUIComponents.SelectiveRecovery.CancelEventArgs;

namespace STUIViews
{
    public static class AnimationHelper
    {
        public static void ChangeView(ContentControl a0, FrameworkElement a1, bool a2, AnimationHelper.TransitionChoose a3) { }
        public static void ChangeView(ContentControl a0, Home a1) { }

        public enum TransitionChoose
        {
            BackRight,
            BreakIn,
            Left,
        }
    }
}
