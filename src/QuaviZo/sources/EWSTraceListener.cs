/*
 * Collects Exchange Web Services trace output into one growing string. Each Trace call appends a
 * header line with the trace type and then the raw message, under a lock on the instance so that
 * concurrent calls can't interleave their text.
 */
using System;
using Microsoft.Exchange.WebServices.Data;

namespace QuaviZo.sources
{
public class EWSTraceListener : ITraceListener, IDisposable
{
   public string report = "";
	public EWSTraceListener()
    {
        
    }

    public void Dispose()
    {
        try
        { 
        }
        catch { }
    }

    public void Trace(string traceType, string traceMessage)
    {
        lock (this)
        {
            try
            {

                report = report + "EWS Trace type:" + traceType + "\r\n";
                report += traceMessage;
                
            }
            catch { }
        }
    }
}
}
