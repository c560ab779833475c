/*
 * Abstract base that holds the name, description and domain shared by publishing targets. Json.NET
 * reads and writes the protected fields under those names, the read-only properties are excluded,
 * and ChangeBasic replaces all three at once.
 */
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.Core;

namespace WorldBuilder.Publishing 
{
    public abstract class PublishingTarget
    {
        [JsonProperty("Name")]
        protected string m_Name;
        [JsonProperty("Description")]
        protected string m_Description;
        [JsonProperty("Domain")]
        protected string m_Domain;

        [JsonIgnore]
        public string Name => m_Name;
        
        [JsonIgnore]
        public string Description => m_Description;
        
        [JsonIgnore]
        public string Domain => m_Domain;

        public void ChangeBasic(string name, string description, string domain)
        {
            m_Name = name;
            m_Description = description;
            m_Domain = domain;
        }
    }
}
