/*
 * Converts between multipart/form-data bodies and plain objects by reflecting over their
 * properties. On read, parts are matched to properties by name: properties of type FileModel get
 * the part's bytes and file name, and all others get the part's text converted to the property
 * type. On write, each property becomes one part, text first and files last, under the boundary
 * this instance creates.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using DorveTo.Core.Engine.DesktopWebApi.CompanyLogo;

internal sealed class MultipartFormDataFormatter : MediaTypeFormatter
{
    private readonly string _boundary;
    public MultipartFormDataFormatter()
    {
        // The boundary is made once per formatter, so headers and written bodies from the same
        // instance share it.
        _boundary = $"<{Guid.NewGuid()}>"; 
        SupportedMediaTypes.Add(new MediaTypeHeaderValue("multipart/form-data"));
    }

    public override bool CanReadType(Type type)
    {
        if (type == null)
        {
            throw new ArgumentNullException(nameof(type));
        }
        // Any type is accepted; whether a model can be built is only found out when reading.
        return true; 
    }

    public override bool CanWriteType(Type type)
    {
        if (type == null)
        {
            throw new ArgumentNullException(nameof(type));
        }
        return true; 
    }

    public override void SetDefaultContentHeaders(Type type, HttpContentHeaders headers, MediaTypeHeaderValue mediaType)
    {
        base.SetDefaultContentHeaders(type, headers, mediaType);
        headers.ContentType = new MediaTypeHeaderValue("multipart/form-data");
        // This boundary is the same one passed to MultipartFormDataContent when writing, so the
        // header describes the written body.
        headers.ContentType.Parameters.Add(new NameValueHeaderValue("boundary", _boundary));
    }

    public override async Task<object> ReadFromStreamAsync(
        Type type,
        Stream stream,
        HttpContent content,
        IFormatterLogger formatterLogger)
    {
        await content.ReadAsStringAsync();
        var provider = await content.ReadAsMultipartAsync();
        // The model type needs a public parameterless constructor for this to succeed.
        var model = Activator.CreateInstance(type);

        var modelProperties = model.GetType().GetRuntimeProperties().ToList();

        // Процессинг потока с файлами multipart/form-data  
        foreach (var property in modelProperties
            .Where(a => a.PropertyType == typeof(FileModel)))
        {
            // The match is a substring test on the part name, and the first match wins: a part
            // named "LogoFile" also fills a property named "Logo".
            var content2 = provider.Contents.FirstOrDefault(a => a.Headers.ContentDisposition.Name.Contains(property.Name));
            // Parts with no Content-Length still pass, because a null length compared with 0 is
            // false; only an explicit length of 0 or less is skipped.
            if (content2 != null && !(content2.Headers.ContentLength <= 0))
            {
                try
                {
                    var memStream = new MemoryStream();
                    await content2.ReadAsStreamAsync().Result.CopyToAsync(memStream);
                    // The FileModel takes the copied buffer along with the file name from the
                    // part's Content-Disposition.
                    var value = new FileModel(memStream, content2.Headers.ContentDisposition.FileName);
                    property.SetValue(model, value);
                    memStream = null;
                }
                catch (Exception) { }
            }
            content2 = null;
        }
        // Процессинг значений в multipart/form-data  
        foreach (var property in modelProperties
            .Where(a => a.PropertyType != typeof(FileModel)))
        {
            // Any error while reading or converting a part is caught, so that property keeps its
            // default value.
            var content2 = provider.Contents.FirstOrDefault(a => a.Headers.ContentDisposition.Name.Contains(property.Name));
            if (content2 != null)
            {
                try
                {
                    var result = content2.ReadAsStringAsync().Result;
                    // Nullable types are unwrapped, so an int? property is converted as int.
                    var actualType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    // Guid is handled apart because Convert.ChangeType cannot turn a string into a
                    // Guid.
                    if (actualType != typeof(Guid))
                    {
                        var value = Convert.ChangeType(result, actualType);
                        property.SetValue(model, value);
                    }
                    else
                    {
                        property.SetValue(model, new Guid(result));
                    }
                    
                }
                catch (Exception) { }

            }
        }
        return model;
    }

    public override async Task WriteToStreamAsync(
        Type type,
        object value,
        Stream stream,
        HttpContent content,
        System.Net.TransportContext transportContext)
    {
        var multipartFormData = new MultipartFormDataContent(this._boundary);
        var modelProperties = value.GetType().GetRuntimeProperties().ToList();

        foreach (var property in modelProperties
            .Where(a => a.PropertyType != typeof(FileModel)))
        {
            // Each text part holds the value's ToString result and is named after its property.
            var field = property.GetValue(value).ToString();
            var fieldName = property.Name;
            multipartFormData.Add(new StringContent(field), fieldName);
        }

        foreach (var property in modelProperties
            .Where(a => a.PropertyType == typeof(FileModel)))
        {
            var filemodel = (FileModel)property.GetValue(value);
            var streamcontent = new StreamContent(filemodel.Stream);
            // The file's extension without its dot picks the content type, so "logo.PNG" gives
            // "PNG".
            streamcontent.Headers.ContentType = GetMediaType(Path.GetExtension(filemodel.FileName).Replace(".", string.Empty));
            multipartFormData.Add(streamcontent, property.Name, filemodel.FileName);
        }
        await multipartFormData.CopyToAsync(stream);
    }


    private MediaTypeHeaderValue GetMediaType(string extension)
    {
        // Matching ignores case, and "jpg" is mapped to "jpeg".
        var extensionLower = extension.ToLowerInvariant();
        if (extensionLower == "jpg")
            extensionLower = "jpeg";

        // The first supported name that contains the extension is chosen, so this is a substring
        // test rather than an exact match.
        var supportType = new[] { "png", "jpeg", "bmp", "gif" }
            .FirstOrDefault(a => a.Contains(extensionLower));
        if (supportType != null)
            return new MediaTypeHeaderValue(supportType);

        // Extensions that match no supported name throw, which fails the whole write.
        throw new ArgumentOutOfRangeException(nameof(extension), "Not supported media type for " + extensionLower);
    }

}
