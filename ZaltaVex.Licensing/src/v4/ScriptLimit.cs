/*
 * Runs user-supplied script code to decide whether a license validates and is granted. The code is
 * either inline source compiled at run time through CodeDom, or a "$ref:" pointer to a static
 * method in an existing assembly. Validate and Granted both call EnsureScript, which builds and
 * caches the compiled type in CompiledType; GenerateSource wraps each inline snippet in a static
 * ValidateLicense or GrantLicense method taking context, limit and license. With pre-compilation
 * on, WriteToXml compiles to disk during signing and embeds the assembly as base64 in a Stub
 * element, and EnsureScript later writes that image back to a file and loads it instead of
 * recompiling. Changing either script clears the cached image and type, and any script result
 * other than Valid stops evaluation before the base class checks run.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZaltaVex.Licensing.v4
{
	#region ScriptLimit
    [Serializable()]
    [LimitEditor("ScriptLimitEditor")]
    public sealed class ScriptLimit : SuperFormLimit
	{
		/// <summary>
		/// Holds the class that contains the compiled script methods. Null means it is not built
		/// yet; typeof(object) is the marker EnsureScript stores when neither script needs
		/// compiling.
		/// </summary>
		internal Type CompiledType;
        /// <summary>
        /// Base64 bytes of the precompiled assembly, read from and written to the Stub element and
        /// cleared whenever either script text changes.
        /// </summary>
        internal string AssemblyImage;
        /// <summary>
        /// Set by FindScriptMethod on the first "$ref:" validation and reused on later calls;
        /// GrantedMethod below plays the same role for granting.
        /// </summary>
        internal System.Reflection.MethodInfo ValidateMethod;
        internal System.Reflection.MethodInfo GrantedMethod;
        internal string scriptLanguage;
        internal string validateScriptSource;
        internal string grantedScriptSource;
        internal bool preCompileFlag;
        /// <summary>
        /// Named values exposed through Properties and serialized under a Properties element.
        /// </summary>
        internal LicenseValuesDictionary licenseValues = new LicenseValuesDictionary();

		public ScriptLimit() : base()
		{
            // Forwards edits made to the dictionary as this limit's own collection-changed
            // notification, tagged "Properties".
            licenseValues.Changed += new CollectionEventHandler(properties_Changed);
		}

        private void properties_Changed(object sender, CollectionEventArgs e)
        {
            this.OnCollectionChanged(sender, "Properties", e);
        }

        public string Language
        {
            get { return this.scriptLanguage; }
            set
            {
                this.AssertNotReadOnly();
                if (this.scriptLanguage != value)
                {
                    // The match ignores case through ToUpper, so "cs" or "Vb.Net" are accepted.
                    // Null skips the check and is stored; GenerateSource later treats null as C#.
                    if(value != null)    switch (value.ToUpper())
                    {
                        case "CS":
                        case "C#":
                        case "CSHARP":
                        case "VB":
                        case "VB.NET":
                        case "VBNET":
                            break;
                        default:
                            throw new SecureLicenseException("Invalid script language.");
                    }
                    this.scriptLanguage = value;
                    this.OnChanged("Language");
                }
            }
        }
        
        public string ValidateScript
        {
            get { return this.validateScriptSource; }
            set
            {
                this.AssertNotReadOnly();
                if (this.validateScriptSource != value)
                {
                    // Only "$ref:" strings are checked here; inline source is not compiled until
                    // its first use.
                    CheckScript(value);
                    this.validateScriptSource = value;
                    OnChanged("ValidateScript");
                    // Dropping the image and the type makes the next EnsureScript compile the new
                    // text instead of reusing the previous assembly.
                    this.AssemblyImage = null;
                    this.CompiledType = null;
                }
            }
        }

        /// <summary>
        /// A reference needs a comma followed by the assembly name, and a dot before that comma
        /// that splits the namespace from the method name; FindScriptMethod relies on both indexes
        /// existing.
        /// </summary>
        private void CheckScript(string value)
        {
            if(value != null && value.StartsWith("$ref:"))
            {
                int pos = value.IndexOf(',');
                if(pos == -1) throw new SecureLicenseException("Invalid script reference.");
                // Searches backwards from the comma, so it finds the last dot in the part before
                // it.
                int pos2 = value.LastIndexOf('.', pos);
                if(pos2 == -1) throw new SecureLicenseException("Invalid script reference.");
            }
        }

        public string GrantedScript
        {
            get { return this.grantedScriptSource; }
            set
            {
                this.AssertNotReadOnly();
                if (this.grantedScriptSource != value)
                {
                    CheckScript(value);
                    this.grantedScriptSource = value;
                    OnChanged("GrantedScript");
                    this.AssemblyImage = null;
                    this.CompiledType = null;
                }
            }
        }

        /// <summary>
        /// When true, signing embeds a compiled assembly, and loading tries that embedded image
        /// before compiling from source.
        /// </summary>
        public bool ShouldPreCompile
        {
            get { return this.preCompileFlag; }
            set
            {
                this.AssertNotReadOnly();
                if (this.preCompileFlag != value)
                {
                    this.preCompileFlag = value;
                    OnChanged("ShouldPreCompile");
                }
            }
        }
        
        public LicenseValuesDictionary Properties
        {
            get { return this.licenseValues; }
        }

		#region Overrides

        public override string Description
		{
			get
			{
				return T._("Uses a user specified script block to validate a system property within the specified range.");
			}
		}

		public override string Name
		{
			get
			{
				return "Script";
			}
		}

        /// <summary>
        /// Does nothing once CompiledType is set. WriteToXml passes forceCompile true while
        /// signing; this skips the embedded image, gives the type a fixed suffix and, with
        /// pre-compilation on, compiles to a file so the bytes can be read back.
        /// </summary>
        private void EnsureScript(bool forceCompile)
        {
            if (this.CompiledType == null)
            {
                // When each script is absent or a "$ref:" reference there is nothing to compile,
                // so the typeof(object) marker is stored and later calls return at once.
                if (this.validateScriptSource == null || this.validateScriptSource.StartsWith("$ref:"))
                    if (this.grantedScriptSource == null || this.grantedScriptSource.StartsWith("$ref:"))
                    {
                        this.CompiledType = typeof(object);
                        return;
                    }
                // The embedded image is used only on ordinary calls, with pre-compilation on and
                // an image present.
                if (!forceCompile && (this.AssemblyImage!= null) && this.preCompileFlag)
                {
                    try
                    {
                        byte[] data = Convert.FromBase64String(this.AssemblyImage);
                        string fileName = null;
                        // Tries four locations in order: a temp file, the app domain's dynamic
                        // directory if it has one, the common application data folder and the
                        // system folder. It stops at the first that can be written; write failures
                        // are swallowed so the next location is tried.
                        for(int i=0; i < 4; i++)
                        {
                            try
                            {
                                switch(i)
                                {
                                    case 0:
                                        fileName = System.IO.Path.GetTempFileName();
                                        break;
                                    case 1:
                                        // Inside the switch, continue moves the for loop to the
                                        // next location when there is no dynamic directory.
                                        if (AppDomain.CurrentDomain.DynamicDirectory == null) continue;
                                        fileName = System.IO.Path.Combine(AppDomain.CurrentDomain.DynamicDirectory, string.Format("slee-{0}.dll", this.LimitId));
                                        break;
                                    case 2:
                                        fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("slee-{0}.dll", this.LimitId));
                                        break;
                                    case 3:
                                        fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), string.Format("slee-{0}.dll", this.LimitId));
                                        break;
                                }
                                using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                                {
                                    fs.Write(data, 0, data.Length);
                                    fs.Flush();
                                    fs.Close();
                                }
                                // Leaves the for loop after the first successful write.
                                break;
                            }
                            catch { }
                        }
                        System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(fileName);
                        // The type is looked up by namespace plus LimitId, ignoring case and
                        // without throwing. If it is missing, the file is deleted and compilation
                        // from source below runs.
                        this.CompiledType = assembly.GetType(string.Format("{0}.{1}", typeof(ScriptLimit).Namespace, LimitId), false, true);
                        if(CompiledType != null) return;
                        System.IO.File.Delete(fileName);
                    }
                    catch {}
                }
                // For example, LimitId "L1" gives "tmpL1_0" when forced. Otherwise the current
                // ticks are appended, so each run-time compile in the process gets a distinct type
                // name.
                string typeName = string.Format("tmp{0}_{1}", this.LimitId, forceCompile ? 0L : DateTime.Now.Ticks);
                System.CodeDom.CodeCompileUnit unit = new System.CodeDom.CodeCompileUnit();
                System.CodeDom.Compiler.CodeDomProvider provider = GenerateSource(unit, typeName);
                System.CodeDom.Compiler.ICodeCompiler comp = provider.CreateCompiler();
                // References System, Windows Forms and this licensing assembly so script bodies
                // can use SecureLicenseContext, ScriptLimit, SecureLicense and ValidationResult.
                System.CodeDom.Compiler.CompilerParameters op = new System.CodeDom.Compiler.CompilerParameters(new string[] { "System.dll", "System.Windows.Forms.dll", typeof(ScriptLimit).Assembly.Location });
                // Compiles in memory except when pre-compilation and forceCompile are both true.
                // Only that case writes a file, which WriteToXml then reads through
                // CompiledType.Assembly.Location.
                op.GenerateInMemory = !this.preCompileFlag || !forceCompile;
                op.IncludeDebugInformation = false;
                
                System.CodeDom.Compiler.CompilerResults results = comp.CompileAssemblyFromDom(op, unit);
                // Any compile error aborts. The text of every error, one per line, goes into
                // DetailedMessage.
                if(results.Errors.HasErrors)
                {
                    SecureLicenseException ex = new SecureLicenseException( "Error Compiling");
                    StringBuilder msg = new StringBuilder();
                    foreach(System.CodeDom.Compiler.CompilerError err in results.Errors)
                    {
                        msg.Append(err.ErrorText);
                        msg.Append(Environment.NewLine);
                    }
                    ex.DetailedMessage = msg.ToString();
                    throw ex;
                }
                // Throws if the generated type cannot be found; name matching ignores case.
                this.CompiledType = results.CompiledAssembly.GetType(typeof(ScriptLimit).Namespace + "." + typeName, true, true);
            }
        }

		/// <summary>
		/// Builds one namespace equal to this class's namespace, holding one class named typeName.
		/// Each non-null script becomes a public static method whose body is the raw snippet, so
		/// the snippet itself must return a ValidationResult. Returns the provider that matches the
		/// language.
		/// </summary>
		private System.CodeDom.Compiler.CodeDomProvider GenerateSource(System.CodeDom.CodeCompileUnit unit, string typeName)
		{
			System.CodeDom.Compiler.CodeDomProvider provider = null;
			string language = this.scriptLanguage;
			// A null or empty language falls back to C#, matching the null the Language setter
			// allows.
			if(language == null || language.Length == 0) language = "CS";
			switch(language.ToUpper())
			{
				case "CS":
				case "C#":
				case "CSHARP":
					provider = new Microsoft.CSharp.CSharpCodeProvider();
					break;
				case "VB":
				case "VB.NET":
				case "VBNET":
					provider = new Microsoft.VisualBasic.VBCodeProvider();
					break;
				default:
					throw new SecureLicenseException("Invalid script language.");
			}
    
			System.CodeDom.CodeNamespace ns = new System.CodeDom.CodeNamespace(typeof(ScriptLimit).Namespace);
			unit.Namespaces.Add(ns);
			System.CodeDom.CodeTypeDeclaration decl = new System.CodeDom.CodeTypeDeclaration(typeName);
			ns.Types.Add(decl);
			System.CodeDom.CodeMemberMethod methodDecl = null;
			if(this.validateScriptSource != null)
			{
				methodDecl = new System.CodeDom.CodeMemberMethod();
				methodDecl.Name = "ValidateLicense";
				methodDecl.Attributes = System.CodeDom.MemberAttributes.Public | System.CodeDom.MemberAttributes.Static;
				// The parameter order context, Limit, license must match the argument arrays built
				// in Validate and Granted.
				methodDecl.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(SecureLicenseContext), "context"));
				methodDecl.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(ScriptLimit), "Limit"));
                methodDecl.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(SecureLicense), "license"));
                methodDecl.Statements.Add(new System.CodeDom.CodeSnippetStatement(this.validateScriptSource));
                methodDecl.ReturnType = new System.CodeDom.CodeTypeReference(typeof(ValidationResult));
				decl.Members.Add(methodDecl);
			}
			if(this.grantedScriptSource != null)
			{
				methodDecl = new System.CodeDom.CodeMemberMethod();
				methodDecl.Name = "GrantLicense";
				methodDecl.Attributes = System.CodeDom.MemberAttributes.Public | System.CodeDom.MemberAttributes.Static;
                methodDecl.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(SecureLicenseContext), "context"));
                methodDecl.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(ScriptLimit), "Limit"));
                methodDecl.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(SecureLicense), "license"));
				methodDecl.Statements.Add(new System.CodeDom.CodeSnippetStatement(this.grantedScriptSource));
                methodDecl.ReturnType = new System.CodeDom.CodeTypeReference(typeof(ValidationResult));
                decl.Members.Add(methodDecl);
			}
			return provider;
		}

        /// <summary>
        /// Without a validate script, only the base checks decide the result.
        /// </summary>
        public override ValidationResult Validate(SecureLicenseContext context)
        {
            if (this.validateScriptSource != null)
            {
                // Called even for references so CompiledType is settled before any later compiled
                // call.
                this.EnsureScript(false);
                ValidationResult result;
                if (this.validateScriptSource.StartsWith("$ref:"))
                {
                    // The reference is resolved once and cached in ValidateMethod.
                    if (this.ValidateMethod == null)
                        this.ValidateMethod = FindScriptMethod(this.validateScriptSource);
                    // The method is static, so the target is null; the arguments are context, this
                    // limit and its license.
                    result = (ValidationResult)ValidateMethod.Invoke(null, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase, null, new object[] { context, this, this.License }, null);
                }
                else
                {
                    // The generated method is looked up by name on every call instead of being
                    // cached.
                    System.Reflection.MethodInfo method = CompiledType.GetMethod("ValidateLicense");
                    result = (ValidationResult)method.Invoke(null, new object[] { context, this, this.License });
                }
                // A failing script result is returned at once and the base checks are skipped.
                if(result != ValidationResult.Valid) return result;
            }
            
            return base.Validate(context);
        }

        /// <summary>
        /// Example "$ref:My.Ns.Check,MyAsm": comma at 16, last dot before it at 10. The namespace
        /// is Substring(5, 5) = "My.Ns" and the type is "My.Ns.Script, MyAsm", so the method must
        /// live in a class named Script. The method name is Substring(11, 5) = "Check".
        /// </summary>
        private static System.Reflection.MethodInfo FindScriptMethod(string typeName)
        {
            int commaIndex = typeName.IndexOf(',');
            int dotIndex = typeName.LastIndexOf('.', commaIndex);
            string ns = typeName.Substring("$ref:".Length, dotIndex - "$ref:".Length);
            Type type = TypeHelper.FindType(ns + ".Script, " + typeName.Substring(commaIndex + 1), true);
            string methodName = typeName.Substring(dotIndex + 1, commaIndex - dotIndex - 1);
            // Only public static methods match, and name case is ignored.
            System.Reflection.MethodInfo result = type.GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase);
            if (result == null)
                throw new SecureLicenseException("Invalid script reference.");
            return result;
        }

        /// <summary>
        /// Mirrors Validate, using GrantedMethod and the generated GrantLicense method.
        /// </summary>
        public override ValidationResult Granted(SecureLicenseContext context)
        {
            if (this.grantedScriptSource != null)
            {
                this.EnsureScript(false);
                ValidationResult result;
                if (this.grantedScriptSource.StartsWith("$ref:"))
                {
                    if (this.GrantedMethod == null)
                        this.GrantedMethod = FindScriptMethod(this.grantedScriptSource);
                    result = (ValidationResult)GrantedMethod.Invoke(null, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase, null, new object[] { context, this, this.License }, null);
                }
                else
                {
                    System.Reflection.MethodInfo method = CompiledType.GetMethod("GrantLicense");
                    result = (ValidationResult)method.Invoke(null, new object[] { context, this, this.License });
                }
                if (result != ValidationResult.Valid) return result;
            }

            return base.Granted(context);
        }
        #endregion

        /// <summary>
        /// State is reset first so a reused instance keeps no old scripts, values or type. The
        /// attributes are read while the reader is still on the element, before it moves into the
        /// content.
        /// </summary>
        protected override bool ReadFromXml(XmlReader reader)
        {
            this.validateScriptSource = null;
            this.grantedScriptSource = null;
            licenseValues.Clear();
            this.CompiledType = null;
            preCompileFlag = reader.GetAttribute("premiled") == "true";
            this.scriptLanguage = reader.GetAttribute("lang");
            if(reader.IsEmptyElement)
            {
                reader.Read();
                return true;
            }
            else
            {
                reader.Read();
                // Reads child elements until the first node that is not a start element, normally
                // the closing tag, consumes it and stops.
                while(!reader.EOF)
                {
                    if(reader.IsStartElement())
                        switch(reader.Name)
                        {
                            case "ValidateLicense":
                                // Read enters the element content, ReadString returns its text
                                // including CDATA, and the second Read passes the end tag.
                                reader.Read();
                                this.validateScriptSource = reader.ReadString();
                                reader.Read();
                                break;
                            case "GrantLicense":
                                reader.Read();
                                this.grantedScriptSource = reader.ReadString();
                                reader.Read();
                                break;
                            case "Properties":
                                licenseValues.ReadFromXml(reader);
                                break;
                            case "Limit":
                                // Reading of child limits is delegated; a failure there aborts the
                                // whole read with false.
                                if(!ReadChildLimit(reader)) return false;
                                break;
                            case "Stub":
                                reader.Read();
                                AssemblyImage = reader.ReadString();
                                reader.Read();
                                break;
                            default:
                                // Unknown elements are skipped by a single Read.
                                reader.Read();
                                break;
                        }
                    else
                    {
                        reader.Read();
                        break;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Attribute and element names must stay in step with ReadFromXml. Scripts go out as CDATA
        /// so quotes and angle brackets in the code survive.
        /// </summary>
        protected override bool WriteToXml(XmlWriter writer, LicenseSaveType signing)
        {
            if(this.scriptLanguage != null) writer.WriteAttributeString("lang", this.scriptLanguage);
            if(preCompileFlag) writer.WriteAttributeString("premiled", "true");
            if(this.validateScriptSource != null)
            {
                writer.WriteStartElement("ValidateLicense");
                writer.WriteCData(this.validateScriptSource);
                writer.WriteEndElement();
            }
            if(this.grantedScriptSource != null)
            {
                writer.WriteStartElement("GrantLicense");
                writer.WriteCData(this.grantedScriptSource);
                writer.WriteEndElement();
            }
            // Properties is omitted when empty; reading then leaves the dictionary cleared.
            if(this.licenseValues.Count > 0)
                licenseValues.WriteToXml(writer, "Properties");
            if(preCompileFlag)
            {
                // An image is produced only while signing and only if none exists yet; otherwise
                // the current image is written as it is.
                if(AssemblyImage == null && signing == LicenseSaveType.Signing)
                {
                    // Forcing makes EnsureScript compile to a file, so the assembly's Location
                    // names bytes that can be read here.
                    EnsureScript(true);
                    using (System.IO.FileStream fs = new System.IO.FileStream(CompiledType.Assembly.Location, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        byte[] data = new byte[fs.Length];
                        fs.Read(data, 0, data.Length);
                        AssemblyImage = Convert.ToBase64String(data);
                    }
                }
                writer.WriteStartElement("Stub");
                writer.WriteString(AssemblyImage);
                writer.WriteEndElement();
            }
            return true;
        }

        protected override SuperFormPanel CreatePanel(string pageId, SecureLicenseContext context)
        {
            // This limit shows its UI only through a custom form, so creating a panel without one
            // throws before the base class is reached.
            if (CustomForm == null) throw new SecureLicenseException("A custom form must be defined in order to use this limit.");
            return base.CreatePanel(pageId, context);
        }
	}
	#endregion

}
