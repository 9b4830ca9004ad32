/*
 * Holds a company logo's identifier, name, format text and image file as a serializable data
 * object with no logic of its own.
 */
using System;
namespace DorveTo.Core.Engine.DesktopWebApi.CompanyLogo
{
    /// <summary>
    /// Serializable lets field-based runtime serializers capture the private backing fields below.
    /// </summary>
    [Serializable]
    internal class CompanyLogoDto
    {        
        private Guid id;
        public Guid Id { 
            get => id; 
            set => id = value; 
        }
        private string name;
        public string Name { 
            get => name; 
            set => name = value; 
        }
        private string format;
        public string Format { 
            get => format; 
            set => format = value; 
        }
        private FileModel image;
        public FileModel Image { 
            get => image; 
            set => image = value; 
        }
    }
}
