/*
 * Strip of stacked buttons. AddBmpButton also takes an image stream, and each returned button
 * reports its own clicks and disposal.
 */
using System;
using System.IO;

namespace FENLAVIK.UI.Views.Generic.StackStrip
{
    public interface IStackView
    {
        event EventHandler Disposed;

        IStackViewButton AddButton(string text);

        IStackViewButton AddBmpButton(string text, Stream imageStream);
    }

    public interface IStackViewButton
    {
        event EventHandler Disposed;

        event EventHandler Click;
    }
}
