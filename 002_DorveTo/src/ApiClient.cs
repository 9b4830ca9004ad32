using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

internal sealed class ApiClient : ApiClientBase
{
    #region Private Fields

    private readonly IHttpClient httpClient;

    #endregion Private Fields

    #region Public Constructors

    public ApiClient( IHttpClient httpClient )
    {
	this.httpClient = httpClient;
    }

    #endregion Public Constructors

    #region Public Methods

    /// <summary>
    /// Non-empty cached content short-circuits the request, so no HTTP call is made and only a log
    /// message is written.
    /// </summary>
    public async Task< ApiRequest2 > GetRequestAsync( string url, RenderSession session, string cachedContent = null )
    {
	if ( !string.IsNullOrEmpty( cachedContent ) )
	{
	    var cachedRequest = new ApiRequest2( cachedContent );
	    session.GetStateStore().LogMessage( StringResolver.ResolveString( -1973361899 ) );
	    return cachedRequest;
	}

	IDictionary< string, string > headers = HeaderBuilder.BuildHeaders( session.GetStateStore() );
	var uriBuilder = new UriBuilder( url );
	HttpResponseSnapshot response = await this.httpClient.SendGetAsync( uriBuilder.Uri, headers, session.GetStateStore(), true, session.GetCancellationToken() ).ConfigureAwait( false );
	// Any status other than 200, including other 2xx codes, is treated as a failure and thrown.
	if ( response.GetStatusCode() != HttpStatusCode.OK )
	{
	    string message = string.Format( CultureInfo.CurrentCulture, StringResolver.ResolveString( -1973361443 ), ( int )response.GetStatusCode(), response.GetStatusCode() );
	    throw ErrorFactory.FromResponse( StringResolver.ResolveString( -1973361582 ), message, response, null );
	}

	var request = new ApiRequest2( response.GetBody() );
	session.GetStateStore().LogDetails( StringResolver.ResolveString( -1973361658 ) + url + StringResolver.ResolveString( -1973322246 ), StringResolver.ResolveString( -1973361621 ) );
	return request;
    }

    /// <summary>
    /// Posts the body and parses the XML reply into a setting. The auth mode is sent as a header
    /// and is also used for parsing.
    /// </summary>
    public async Task< ParsedSetting > SendRequestAsync( RequestInfo requestInfo, string requestBody, RenderSession session )
    {
	var headers = new Dictionary< string, string >();
	headers.Add( StringResolver.ResolveString( -1973361225 ), requestInfo.GetAuthMode() == AuthMode.Extended ? AuthModeNames.Extended.ToString() : AuthModeNames.Standard.ToString() );
	var content = new StringContent( requestBody, Encoding.UTF8, StringResolver.ResolveString( -1973361340 ) );
	// Unlike the GET, this call ignores the session's cancellation token, so it cannot be
	// cancelled.
	HttpResponseSnapshot response = await this.httpClient.SendPostAsync( requestInfo.GetUrl(), headers, content, session.GetStateStore(), default( CancellationToken ) ).ConfigureAwait( false );
	if ( response.GetStatusCode() != HttpStatusCode.OK )
	{
	    string errorDetails = null;
	    // The server's XML error content is extracted when the body parses. Otherwise the raw body
	    // is used in the message.
	    try
	    {
		errorDetails = ParsedSetting.ExtractContent( XDocument.Parse( response.GetBody(), LoadOptions.None ), session );
	    }
	    catch ( XmlException )
	    {
		errorDetails = response.GetBody();
	    }

	    string message = string.Format( CultureInfo.CurrentCulture, StringResolver.ResolveString( -1973361317 ), requestInfo.GetUrl(), errorDetails );
	    throw ErrorFactory.FromResponse( StringResolver.ResolveString( -1973361385 ), message, response, null );
	}

	try
	{
	    return ParsedSetting.FromXmlString( response.GetBody(), requestInfo.GetAuthMode() );
	}
	catch ( XmlException exception )
	{
	    string message = string.Format( CultureInfo.CurrentCulture, StringResolver.ResolveString( -1973361346 ), requestInfo.GetUrl(), response.GetBody() );
	    throw new Microsoft.Identity.Client.MsalClientException( StringResolver.ResolveString( -1973360084 ), message, exception );
	}
    }

    #endregion Public Methods
}
