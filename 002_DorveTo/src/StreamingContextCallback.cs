/*
 * Delegate that receives an instance and its serialization StreamingContext.
 */
using System.Runtime.Serialization;

internal delegate void StreamingContextCallback(object instance, StreamingContext context);
