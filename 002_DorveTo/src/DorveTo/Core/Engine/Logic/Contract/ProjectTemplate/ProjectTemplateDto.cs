/*
 * Holds a project template's data for JSON and runtime serialization: its name and id, layer
 * names, a colour for undefined materials, a currency symbol, whether material fill is shown, and
 * its materials.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Engine.Logic.Contract.Material;

namespace DorveTo.Core.Engine.Logic.Contract.ProjectTemplate
{
    [Serializable]
    internal class ProjectTemplateDto
    {
        private string name;
        public string Name { 
            get => name; 
            set => name = value; 
        }
        private Guid id;
        public Guid Id { 
            get => id; 
            set => id = value; 
        }
        /// <summary>
        /// No empty list is created here, so this stays null unless it is assigned or present in
        /// the JSON.
        /// </summary>
        private List<string> layers;
        public List<string> Layers { 
            get => layers; 
            set => layers = value; 
        }
        private Color undefinedMaterialColor;
        public Color UndefinedMaterialColor { 
            get => undefinedMaterialColor; 
            set => undefinedMaterialColor = value; 
        }
        private string currencySymbol;
        public string CurrencySymbol { 
            get => currencySymbol; 
            set => currencySymbol = value; 
        }
        private bool showMaterialFill;
        /// <summary>
        /// With Populate, Json.NET assigns the DefaultValue of true when the JSON omits this
        /// property, so missing input yields true instead of the bool default false; the value is
        /// still written on serialization.
        /// </summary>
        [JsonProperty(DefaultValueHandling=DefaultValueHandling.Populate)]
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowMaterialFill { 
            get => showMaterialFill; 
            set => showMaterialFill = value; 
        }
        private List<MaterialDto> materials;
        public List<MaterialDto> Materials { 
            get => materials; 
            set => materials = value; 
        }
    }
}
