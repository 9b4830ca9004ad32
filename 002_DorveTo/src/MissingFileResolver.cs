/// <summary>
/// Resolves each project file path to a path that exists now. It tries the original path, then the
/// project folder, then folders under the Dropbox root that mirror the original path, then folders
/// where the user found earlier files, and finally prompts the user to pick the file. Results go
/// into a case-insensitive map from original path to found path, and files never found are left
/// out. The map is returned together with whether any prompt was shown. When skipKnownFolders is
/// set, a folder the user once declined is not asked about again.
/// </summary>
internal sealed class MissingFileResolver :
    IProjectImporter
{
    private readonly IDropboxService dropboxService;
  
    private readonly IFileDialogService fileDialogService;
    
    private readonly ITextService textService;
    
    
    public MissingFileResolver(IDropboxService dropboxService,
                               IFileDialogService fileDialogService,
                               ITextService textService)
    {
        this.dropboxService = dropboxService;
        
        this.fileDialogService = fileDialogService;
        
        this.textService = textService;
    }
    
    
    public async System.Threading.Tasks.Task<TextMapping> ImportProject(string projectFolder,
                                                                        System.Collections.Generic.Dictionary<string, System.Tuple<string, string>> files,
                                                                        bool skipKnownFolders)
    {
        // Set as soon as a prompt is shown, even if the user then declines.
        bool askedUser = false;
        
        System.Collections.Generic.Dictionary<string, string> resolvedPaths = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        
        // Folders where the user located a file; later missing files are searched there too, so
        // one manual pick can resolve its siblings.
        System.Collections.Generic.HashSet<string> candidateFolders = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        
        // Folders whose prompt the user declined; these are compared case-sensitively, unlike the
        // two collections above.
        System.Collections.Generic.HashSet<string> skippedFolders = new System.Collections.Generic.HashSet<string>();
        
        foreach (System.Collections.Generic.KeyValuePair<string, System.Tuple<string, string>> entry in files)
        {
            string filePath = entry.Key;
            
            string displayName = entry.Value.Item1;
            
            string fileFilter = entry.Value.Item2;
            
            // Keys that differ only in case count as the same file, so the later one is skipped.
            if (resolvedPaths.ContainsKey(filePath))
            {
                continue;
            }
            
            string fileName = null;
            
            string foundPath = filePath;
            
            bool found = System.IO.File.Exists(filePath);
            
            // This local helper writes the shared found and foundPath as side effects, so each
            // caller sees the latest attempt. It reads fileName, which is set before the first
            // call.
            bool TryLocateIn(string folder)
            {
                string candidate = System.IO.Path.Combine(
                                                          folder,
                                                          fileName
                                                         );
                
                found = System.IO.File.Exists(
                                              candidate
                                             );
                
                if (found)
                {
                    foundPath = candidate;
                }
                
                return found;
            }
            
            if (!found)
            {
                fileName = System.IO.Path.GetFileName(filePath);
                
                found = TryLocateIn(projectFolder);
                
                if (!found)
                {
                    string dropboxFolder = dropboxService.GetRootPathForLocalPath(projectFolder);
                    
                    if (dropboxFolder != null)
                    {
                        // Drops the first and last path segments, then tries the Dropbox root
                        // joined with ever shorter tails of the rest, followed by the file name.
                        // If SplitPath gives [root, A, B, f], the tries are Dropbox/A/B/f and then
                        // Dropbox/B/f. The path needs at least two segments or RemoveAt throws.
                        System.Collections.Generic.List<string> segments = System.Linq.Enumerable.ToList(PathHelper.SplitPath(filePath));
                        
                        segments.RemoveAt(
                                          0
                                         );
                        
                        segments.RemoveAt(
                                          segments.Count - 1
                                         );
                        
                        for (int index = 0; index < segments.Count && !found; index++)
                        {
                            System.Collections.Generic.List<string> parts = segments.GetRange(
                                                                                              index,
                                                                                              segments.Count - index
                                                                                             );
                            
                            parts.Insert(
                                         0,
                                         dropboxFolder
                                        );
                            
                            found = TryLocateIn(
                                                System.IO.Path.Combine(parts.ToArray())
                                               );
                        }
                    }
                    
                    if (!found)
                    {
                        // Any stops at the first folder that holds the file, leaving foundPath
                        // pointing there.
                        found = System.Linq.Enumerable.Any(
                                                           candidateFolders,
                                                           folder => TryLocateIn(folder)
                                                          );
                    }
                }
            }
            
            // Repeats until the file exists or the user declines; picking a path that does not
            // exist brings the prompt back.
            while (!found)
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(
                                                                     filePath
                                                                    );
                
                string missingFolder = PathHelper.NormalizeFolder(
                                                                  fileInfo.DirectoryName
                                                                 );
                
                // With skipKnownFolders, a folder declined for an earlier file ends the search
                // silently, without setting askedUser.
                if (skipKnownFolders && skippedFolders.Contains(missingFolder))
                {
                    break;
                }
                
                askedUser = true;
                
                bool locate = await fileDialogService.ExistsAsync(
                                                                  string.Format(
                                                                                DorveTo.Core.Resources.L10N.Biz.ImportExportResources.FileNotFoundMessage,
                                                                                displayName,
                                                                                StringResolver.ResolveString(-1973055647) + filePath + StringResolver.ResolveString(-1973055626)
                                                                               ),
                                                                  DorveTo.Core.Resources.L10N.Biz.ImportExportResources.FileNotFoundCaption
                                                                 );
                
                if (!locate)
                {
                    skippedFolders.Add(
                                       missingFolder
                                      );
                    
                    break;
                }
                
                // The picked path comes from textService.Format with the file's filter, and it is
                // only accepted after the existence check below.
                foundPath = await textService.Format(
                                                     fileFilter,
                                                     1
                                                    );
                
                found = System.IO.File.Exists(
                                              foundPath
                                             );
                
                if (found)
                {
                    // Remembering this folder lets later files in the same place resolve without a
                    // prompt.
                    candidateFolders.Add(
                                         System.IO.Path.GetDirectoryName(foundPath)
                                        );
                }
            }
            
            if (found)
            {
                // A file found at its original path maps to itself.
                resolvedPaths.Add(
                                  filePath,
                                  foundPath
                                 );
            }
        }
        
        return new TextMapping(
                               resolvedPaths,
                               askedUser
                              );
    }
}
