/*
 * Single-method contract that takes a WPF Window to attach to.
 */
using System.Windows;

interface IWindowAttacher
{
    void Attach(Window window);
}
