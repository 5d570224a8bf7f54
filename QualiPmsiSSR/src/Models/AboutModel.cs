using System;
using System.IO;
using System.Reflection;

namespace QualiPmsiSSR.Models
{
    /// <summary>
    /// Reads the product information shown in the About window from the attributes of the running
    /// assembly.
    /// </summary>
    public class AboutModel
    {
		/// <summary>
		/// The title attribute is used, with the executable's file name as a fallback when the
		/// title is missing or empty.
		/// </summary>
		public string AssemblyProduct()
		{
			// Get all Title attributes on this assembly
			object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
			// If there is at least one Title attribute
			if (attributes.Length > 0)
			{
				// Select the first one
				AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
				// If it is not an empty string, return it
				if (titleAttribute.Title != "")
					return titleAttribute.Title;
			}
			// If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
			return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);

		}
		public System.Version AssemblyVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version;
		}
		public string AssemblyDescription()
		{
			// Get all Description attributes on this assembly
			object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
			// If there aren't any Description attributes, return an empty string
			if (attributes.Length == 0)
				return "";
			// If there is a Description attribute, return its value
			return ((AssemblyDescriptionAttribute)attributes[0]).Description;
		}

		public string AssemblyCopyright()
		{
			// Get all Copyright attributes on this assembly
			object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
			// If there aren't any Copyright attributes, return an empty string
			if (attributes.Length == 0)
				return "";
			// If there is a Copyright attribute, return its value
			return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
		}

		public string AssemblyCompany()
		{
			// Get all Company attributes on this assembly
			object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
			// If there aren't any Company attributes, return an empty string
			if (attributes.Length == 0)
				return "";
			// If there is a Company attribute, return its value
			return ((AssemblyCompanyAttribute)attributes[0]).Company;
		}
	}
}
