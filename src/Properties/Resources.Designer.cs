namespace jalriRen.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("jalriRen.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;f&gt;Отменить&lt;/f&gt;.
        /// </summary>
        internal static string btnCancelText {
            get {
                return ResourceManager.GetString("btnCancelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;f&gt;Операция была прервана. Всё равно продолжить?\r\nДля отмены операции нажмите "Отменить"&lt;/f&gt;.
        /// </summary>
        internal static string btnContinueAnywayText {
            get {
                return ResourceManager.GetString("btnContinueAnywayText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;f&gt;&amp;Удалить&lt;/f&gt;.
        /// </summary>
        internal static string btnDeleteText {
            get {
                return ResourceManager.GetString("btnDeleteText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;f&gt;&amp;Отменить изменения&lt;/f&gt;.
        /// </summary>
        internal static string btnDiscardText {
            get {
                return ResourceManager.GetString("btnDiscardText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;f&gt;&amp;Сохранить&lt;/f&gt;.
        /// </summary>
        internal static string btnSaveText {
            get {
                return ResourceManager.GetString("btnSaveText", resourceCulture);
            }
        }

        internal static string CalculatingCRC32 => ResourceManager.GetString("CalculatingCRC32", resourceCulture);
        internal static string CalculatingMD5 => ResourceManager.GetString("CalculatingMD5", resourceCulture);
        internal static string CalculatingSHA256 => ResourceManager.GetString("CalculatingSHA256", resourceCulture);
        internal static string CancelingInProgress => ResourceManager.GetString("CancelingInProgress", resourceCulture);
        internal static string CannotOpenCatalogFileForWriting => ResourceManager.GetString("CannotOpenCatalogFileForWriting", resourceCulture);
        internal static string CatalogFileDoesNotExist => ResourceManager.GetString("CatalogFileDoesNotExist", resourceCulture);
        internal static string CatalogFileIsLockedCaption => ResourceManager.GetString("CatalogFileIsLockedCaption", resourceCulture);
        internal static string CatalogFileIsLockedText => ResourceManager.GetString("CatalogFileIsLockedText", resourceCulture);
        internal static string CreatingListOfDeletedFiles => ResourceManager.GetString("CreatingListOfDeletedFiles", resourceCulture);
        internal static string Error => ResourceManager.GetString("Error", resourceCulture);
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon, аналогичный (Значок).
        /// </summary>
        internal static System.Drawing.Icon IconAddDisk {
            get {
                object obj = ResourceManager.GetObject("IconAddDisk", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ImageBackground {
            get {
                object obj = ResourceManager.GetObject("ImageBackground", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static string IncompleteSaveConfirm => ResourceManager.GetString("IncompleteSaveConfirm", resourceCulture);
        internal static string InternalErrorOccurred => ResourceManager.GetString("InternalErrorOccurred", resourceCulture);
        internal static string ItemsProcessed => ResourceManager.GetString("ItemsProcessed", resourceCulture);
        internal static string LoggerCriticalError => ResourceManager.GetString("LoggerCriticalError", resourceCulture);
        internal static string OpeningTheCatalogAndLoadingTags => ResourceManager.GetString("OpeningTheCatalogAndLoadingTags", resourceCulture);
        internal static string OperationInProgress => ResourceManager.GetString("OperationInProgress", resourceCulture);
        internal static string PleaseWait => ResourceManager.GetString("PleaseWait", resourceCulture);
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap PngIconAdd {
            get {
                object obj = ResourceManager.GetObject("PngIconAdd", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string SavingInProgress => ResourceManager.GetString("SavingInProgress", resourceCulture);
        internal static string ScanningDisk => ResourceManager.GetString("ScanningDisk", resourceCulture);
        internal static string ScanningFolder => ResourceManager.GetString("ScanningFolder", resourceCulture);
        internal static string ScanningIsInProgress => ResourceManager.GetString("ScanningIsInProgress", resourceCulture);
        internal static string ScanParamsAreMissing => ResourceManager.GetString("ScanParamsAreMissing", resourceCulture);
        internal static string SuspendOrStopScanning => ResourceManager.GetString("SuspendOrStopScanning", resourceCulture);
        internal static string w3CreateScript => ResourceManager.GetString("w3CreateScript", resourceCulture);
        internal static string WrongNumberOfArgumentsPassed => ResourceManager.GetString("WrongNumberOfArgumentsPassed", resourceCulture);
    }
}
