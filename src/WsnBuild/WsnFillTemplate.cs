using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Globalization;

using WsnUtils;

namespace WsnBuild {
    
    class WsnFillTemplate {

		static bool verbose = false;
	
	
		// Takes the argument keys and values from the command line and puts them in a dictionary
		static private Dictionary<string, string> GetDictionaryFromArgs(string[] args) {
			Dictionary<string, string> retDict = new Dictionary<string, string>();
			
			// args[0] is the template path, so pairs start at index 1.
			for(int i=1; i< args.Length; i++) {
				string s = args[i];
				string key, value;
				// Only the first '=' splits key from value, so a value may itself contain '='
				// ("a=b=c" gives key "a", value "b=c").
				if(s.Split('=').Length < 2) {
					Console.Error.WriteLine("Error: Argument is not in form 'key=value' for " + args[i]);
					Console.Error.WriteLine(helpString);
					Environment.Exit(1);
				}
				
				key = args[i].Split('=')[0];
				value = args[i].Substring(key.Length + 1); // Get the value of the key by chopping off the beginning
				// Keys are lowercased so template tags must be written in lowercase; a repeated
				// key throws from Dictionary.Add instead of overriding.
				retDict.Add(key.ToLower(), value);
			}
			
			return retDict;
		}
		
		/// <summary>
		/// One entry of udv.types, e.g. "dc10-9999" gives type "dc", width 10, signed, 9999 points.
		/// </summary>
		private class UserDefinedVariable {
			public int cisId;
			public int points;
			public string type;
			public bool signed;
			public string reducedType;
			public int width;
			public string name;
			
			public override string ToString() {
                return "udv{cisId:" + cisId.ToString() + ", points:" + points.ToString() + ", type:" + type + ", signed:" + signed.ToString() + ", reducedType:" + reducedType + ", width:" + width.ToString() + ", name:" + name + "}";
			}
			
			public Char GetSignChar() {
				if(this.signed == true) {
					return 'i';
				} else {
					return 'u';
				}
			}
		}
		
		/// <summary>
		/// Always leaves a "udv.cisblob" key in the context, so a template may reference
		/// {{udv.cisblob}} whether or not udv.types was given.
		/// </summary>
		static private Dictionary<string, string> ExpandUdvTags(Dictionary<string, string> context) {
			string types;
			List<UserDefinedVariable> types_list = new List<UserDefinedVariable>();
			int i = 0;
						
			// Check to see if udv.types is set.  If not, then add an 'udv.cisblob' that is empty and return the context
			if(context.TryGetValue("udv.types", out types) == false) {
				context.Add("udv.cisblob", string.Empty);
				return context;
			}
			
			// Process the types
			foreach(String typeStr in types.Split('.')) {
				UserDefinedVariable newUdv = new UserDefinedVariable();

				// Check the types string to see that it at least matches the format
				Match m = Regex.Match(typeStr, "([a-zA-Z]*)(\\d*)([-\\+])(\\d*)");

				// The pattern has no anchors and all parts but the sign are optional, so only an
				// entry with no '+' or '-' fails; it still consumes an id so later entries keep
				// their position-based id and name.
				if(m.Success == false) {
					i++;
					continue;
				}
				
				// First group is the udv type -- 'dc','wf', etc.
				newUdv.type = m.Groups[1].Value;
				
				// CIS ids start at 0x9000.
				newUdv.cisId = 0x9000 + i; // 0x9000 start
				
				// Fourth group is the number of points -- 'dc10-9999' means 9999 points
				newUdv.points = Convert.ToInt32(m.Groups[4].Value);
				
				// Group 3 is the sign -- 'a3-32' means signed, and 'a3+32' means unsigned
				newUdv.signed = false;
				if(m.Groups[3].Value == "-") {
					newUdv.signed = true;
				}
				
				// The reduced type is the type without its last character
				newUdv.reducedType = PythonArray.PySubset(newUdv.type, 0, -2);
				
				// Second group is the width
				newUdv.width = Convert.ToInt32(m.Groups[2].Value);
				
                // Set the name it will have on the interface
                newUdv.name = "User" + i.ToString();
				
				// Append to the list
				types_list.Add(newUdv);
				// The counter drives both cisId and name, e.g. the third entry gets 0x9002 and
				// "User2".
				++i; // Increment my counter
				WsnUtils.WsnUtils.VerbosePrint(newUdv.ToString(), verbose);
			}
		
			{
				// Create the udv output blob and store it in the context object
				string udvblob = "    <!-- User Defined Variables -->\n";
				
				foreach(UserDefinedVariable v in types_list) {
					udvblob += "    <cis id=\"0x" + v.cisId.ToString("x4") + "\" points=\"" + v.points.ToString() + "\" reps=\"1\" type=\"" + v.type + "\">\n";
					
					// Need to add in name as parsing bug doesn't care if there's a blank name
					udvblob += "            <name>" + v.name + "</name>\n";

                    // This inserts another placeholder, which the later fill passes resolve; that
                    // is why the template is filled more than once.
                    udvblob += "            <depth>{{defaultiovdepth}}</depth>\n";
                    udvblob += "            <relaxedTimeStamp>0</relaxedTimeStamp>\n";
					

                    // The reduced type drops the type's last letter, so "dc" matches "d" and a
                    // three-letter type such as "wfc" matches "wf".
                    switch(v.reducedType)
                    {
                        case "a": // accelerator type
                            udvblob += "            <range type=\"f32\" unit=\"0x04\" id=\"0x04\">\n";
                            udvblob += "            <low>-1</low>\n";
                            udvblob += "            <high>1</high>\n";
                            udvblob += "            <default>0.0</default>\n";
                            udvblob += "            </range>\n";
                        break;
                        case "d": // digital
                            udvblob += "            <range type=\"u8\" unit=\"0x00\" id=\"0x10\">\n";
                            udvblob += "            <low>0</low>\n";
                            udvblob += "            <high>1</high>\n";
                            udvblob += "            <default>0</default>\n";
                            udvblob += "            </range>\n";
						break;
                        case "c":
                            // The range type is built from sign and width, e.g. unsigned width 16
                            // gives "u16".
                            udvblob += "            <range type=\"" + v.GetSignChar() + v.width + "\" unit=\"0x04\" id=\"0x01\">\n";
                            udvblob += "            <low>0</low>\n";
                            udvblob += "            <high>1</high>\n";
                            udvblob += "            <default>0</default>\n";
                            udvblob += "            </range>\n";
						break;
                        case "s": // Strings
                            // These now use the string character type and have a special unit type
                            udvblob += "            <range type=\"u8\" unit=\"9\" id=\"0x19\">\n";
                            udvblob += "            <low>0</low>\n";
                            udvblob += "            <high>255</high>\n";
                            udvblob += "            <default>0</default>\n";
                            udvblob += "            </range>\n";
                        break;
                        case "wf": // Wind farm
                            udvblob += "            <range type=\"f32\" unit=\"0\" id=\"0x04\">\n";
                            udvblob += "            <low>-1</low>\n";
                            udvblob += "            <high>1</high>\n";
                            udvblob += "            <default>0.0</default>\n";
                            udvblob += "            </range>\n";
						break;
                        case "wi": // Whole numbers, windfarm type
                            udvblob += "            <range type=\"" + v.GetSignChar() + v.width + "\" unit=\"0x04\" id=\"0x01\">\n";
                            udvblob += "            <low>0</low>\n";
                            udvblob += "            <high>1</high>\n";
                            udvblob += "            <default>0</default>\n";
                            udvblob += "            </range>\n";
						break;
                        default:
                        // Any type whose reduced form is not listed aborts the whole run.
                        throw new ArgumentOutOfRangeException("udv.types", context["udv.types"], "Error: Unhandled UDV type: " + v.type);
                    }
					
					udvblob += "    </cis>\n";
				}
				
				// Windows expects \r\n instead of \n for line ends
				udvblob = udvblob.Replace("\n", "\r\n");
				
				// Add throws if the caller already passed udv.cisblob on the command line.
				context.Add("udv.cisblob", udvblob);
				return context;
			}
		}
		
		// Takes the src string, matches on the keys in the context dictionary
		// and replaces them if they are in the context dictionary.
		static private string FillTemplate(string src, Dictionary<string, string> context) {
			// For each key of the dictionary, search for {{???}} and if a match is found,
			// delete the {{}} and put the value of src[key] in its place.
			foreach (string key in context.Keys) {
				string search_key = "{{" + key + "}}";
				src = src.Replace(search_key, context[key]);
			}

			return src;
		}
		
		static void Main(string[] args) {
			// Set culture to invariant culture so we use '.' for decimals all the time
			// The default culture can use ',' in some versions which brings the
			// evil flying spaghetti monster out.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			
			// Check to see that we have enough arguments to run
			if(args.Length < 1) {
				Console.Error.WriteLine("Error: Not enough arguments");
				Console.Error.WriteLine(helpString);
				Environment.Exit(1);
			}
			
			WsnUtils.WsnUtils.VerbosePrint("Command line arguments verbose print:", verbose);
			foreach(string s in args) {
				WsnUtils.WsnUtils.VerbosePrint("    " + s, verbose);
			}

			WsnUtils.WsnUtils.VerbosePrint("----------------------------------------", verbose);
			// Open file and stuff it in a string
			{
				string fileContents = String.Empty;
				
				try {
					fileContents = File.ReadAllText(args[0]);
				}
				catch {
					Console.Error.WriteLine("Error: Unable to load template " + args[0]);
					Console.Error.WriteLine(helpString);
					Environment.Exit(1);
				}
				
				{
					// Create a dictionary to hold the key value pairs of search and replace values
					Dictionary<string, string> dict = GetDictionaryFromArgs(args);
					// Verbose output lists the context after each step, to trace where a value
					// came from.
					WsnUtils.WsnUtils.VerbosePrintDictionary("After GetDictionaryFromArgs():", dict, verbose);
					
					// Generate UDVs and add them as fields
					dict = ExpandUdvTags(dict);
					WsnUtils.WsnUtils.VerbosePrintDictionary("After ExpandUdvTags():", dict, verbose);
					
					// Fill the template file with the values in the arguments
					//   Run it three times to fill any hierarchical references
					string resultString = FillTemplate(fileContents, dict);
					resultString        = FillTemplate(resultString, dict);
					
					{
						// One more time to see if it made a difference
						string tmpString = FillTemplate(resultString, dict);
						
						// If there is still a tag left in the file, then we didn't recursively fill the file enough times
						// There may still be errors (specified variable that have no value), but the caller
						// should handle that and be smart enough not to print a file with {{}} tags in them
						if(tmpString != resultString) {
							Console.Error.WriteLine("Error: Could not recursively fill template");
							Console.Error.WriteLine(helpString);
							Environment.Exit(1);
						}
						
						WsnUtils.WsnUtils.VerbosePrint("----------------------------------------------------------", verbose);
						// Only the result goes to stdout; diagnostics go to stderr, so the output
						// can be redirected as a file.
						Console.Write(resultString);
						WsnUtils.WsnUtils.VerbosePrint("----------------------------------------------------------", verbose);
					}
				}
			}
		}

		// helpString to print if there's an error
		static string helpString = "Usage: WsnFillTemplate TemplateFileName.xml.tmpl arg1name=arg1value arg2name=arg2value ...";
    }
}
