    /// <summary>
    /// Expands a set of files to every file sharing their base name, then waits until each can be
    /// opened for reading, reporting progress by size and count.
    /// </summary>
    internal static class FileBatchRunner
    {
        /// <summary>
        /// Inputs that do not exist are skipped; the result has no duplicates and its order is not
        /// that of the input.
        /// </summary>
        public static System.Collections.Generic.List<string> FindSiblingFiles(System.Collections.Generic.IEnumerable<string> filePaths)
        {
            var directoryToFiles = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<string>>();
            var filePathsIncludingRelatedFiles = new System.Collections.Generic.HashSet<string>();

            foreach (var filePath in filePaths)
            {
                if (!System.IO.File.Exists(filePath))
                {
                    continue;
                }

                // A path already picked up as a sibling of an earlier input is not scanned again.
                if (filePathsIncludingRelatedFiles.Contains(filePath))
                {
                    continue;
                }

                try
                {
                    // Only files for which GetFileId returns zero are expanded; any other file,
                    // even an input itself, is left out of the result.
                    if (FileUtilities.GetFileId(filePath) != 0L)
                    {
                        continue;
                    }

                    var directoryPath = System.IO.Path.GetDirectoryName(filePath);

                    // Each directory is listed once and the listing is reused for every later
                    // input in the same directory.
                    if (!directoryToFiles.ContainsKey(directoryPath))
                    {
                        var filesInSameDirectory = System.Linq.Enumerable.ToList(System.IO.Directory.EnumerateFiles(directoryPath));
                        directoryToFiles.Add(directoryPath, filesInSameDirectory);
                    }

                    // The match is a lower-cased prefix of the full path, so "a.dat" also pulls in
                    // "a.idx" and "ab.txt".
                    var fileNameWithoutExtension = System.IO.Path.Combine(directoryPath, System.IO.Path.GetFileNameWithoutExtension(filePath)).ToLowerInvariant();

                    foreach (var candidateFile in directoryToFiles[directoryPath])
                    {
                        if (candidateFile.ToLowerInvariant().StartsWith(fileNameWithoutExtension))
                        {
                            filePathsIncludingRelatedFiles.Add(candidateFile);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure while listing or matching is rethrown as an IOException wrapping
                    // the cause.
                    throw new System.IO.IOException(StringResolver.ResolveString(-1973050110), ex);
                }
            }

            return System.Linq.Enumerable.ToList(filePathsIncludingRelatedFiles);
        }

        /// <summary>
        /// Returns true only when nothing was found to wait for; once waiting starts it returns
        /// false.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> ProcessFilesAsync(System.Collections.Generic.IEnumerable<string> filePaths, System.Func<string, System.Tuple<long, long>> readProcessedLength, System.Func<long, long, int, int, System.Threading.Tasks.Task> esperarAtualizarProgressoFuncaoAsync)
        {
            var expandedFiles = FindSiblingFiles(filePaths);

            if (!System.Linq.Enumerable.Any(expandedFiles))
            {
                return true;
            }

            var filesToBeProcessed = new System.Collections.Generic.List<System.Tuple<string, long>>();

            foreach (var filePath in expandedFiles)
            {
                // Drops a repeated path from the expanded list before its length is read.
                if (System.Linq.Enumerable.Any(filesToBeProcessed, t => t.Item1 == filePath))
                {
                    continue;
                }

                try
                {
                    var length = new System.IO.FileInfo(filePath).Length;

                    filesToBeProcessed.Add(new System.Tuple<string, long>(filePath, length));
                }
                catch (System.Exception ex)
                {
                    throw new System.IO.IOException(StringResolver.ResolveString(-1973050110), ex);
                }
            }

            var expectedProcessingCompletedCancellationToken = new System.Threading.CancellationTokenSource();

            System.Threading.CancellationToken nonCanceledCancellationToken = expectedProcessingCompletedCancellationToken.Token;

            // The queue holds the work still to start; workers move each entry into the completed
            // queue once it opens.
            var expectedFilesToBeProcessedOnOperationCompleted = new System.Collections.Concurrent.ConcurrentQueue<System.Tuple<string, long>>(filesToBeProcessed);
            var filesProcessedOnOperationCompleted = new System.Collections.Concurrent.ConcurrentQueue<System.Tuple<string, long>>();

            try
            {
                // One worker per processor drains the shared queue, so each file is tried by
                // exactly one worker.
                var loadingTasks = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, System.Environment.ProcessorCount), _ => System.Threading.Tasks.Task.Run(() =>
                {
                    System.Tuple<string, long> file;
                    while (expectedFilesToBeProcessedOnOperationCompleted.TryDequeue(out file))
                    {
                        if (nonCanceledCancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        var isFileReady = false;

                        // Retries every second until the file opens, with no limit, so a file that
                        // never opens keeps its worker waiting forever.
                        while (!isFileReady)
                        {
                            try
                            {
                                using (var fs = new System.IO.FileStream(file.Item1, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                                {
                                    // Intentionally left empty.
                                }

                                isFileReady = true;
                            }
                            catch (System.Exception)
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                        }

                        filesProcessedOnOperationCompleted.Enqueue(file);
                    }
                })));

                // Loops while work is queued or any worker is still running; the last update is
                // sent before the final pass, so it may not show the full count.
                while (expectedFilesToBeProcessedOnOperationCompleted.Count > 0 || System.Linq.Enumerable.Any(loadingTasks, elt => !elt.IsCompleted))
                {
                    var filesProcessedAfterCode = System.Linq.Enumerable.ToList(filesProcessedOnOperationCompleted);
                    var filesPendingAfterCode = System.Linq.Enumerable.ToList(expectedFilesToBeProcessedOnOperationCompleted);

                    // Files neither queued nor completed are the ones a worker has dequeued and is
                    // still retrying.
                    var filesProcessedBeforeCode = System.Linq.Enumerable.ToList(
                        System.Linq.Enumerable.Except(
                            System.Linq.Enumerable.Except(filesToBeProcessed, filesProcessedAfterCode),
                            filesPendingAfterCode));

                    var lengthBeforeProcessed = System.Linq.Enumerable.Sum(filesProcessedBeforeCode, t =>
                    {
                        var processedLength = readProcessedLength(t.Item1);
                        if (processedLength != null)
                        {
                            return processedLength.Item1;
                        }

                        // Without a reported length, a file in progress counts as fully done when
                        // GetFileId reaches its size, otherwise as zero.
                        return FileUtilities.GetFileId(t.Item1) >= t.Item2 ? t.Item2 : 0L;
                    });
                    var quantityAfterProcessed = filesToBeProcessed.Count;

                    var lengthToBeProcessed = System.Linq.Enumerable.Sum(filesToBeProcessed, j => j.Item2);

                    var quantityInProgress = filesProcessedAfterCode.Count;

                    // Bytes done are the completed files' sizes plus the partial amount counted
                    // for files in progress.
                    var lengthInProgress = System.Linq.Enumerable.Sum(filesProcessedAfterCode, t => t.Item2) + lengthBeforeProcessed;

                    await esperarAtualizarProgressoFuncaoAsync(lengthInProgress, lengthToBeProcessed, quantityInProgress, quantityAfterProcessed);

                    await System.Threading.Tasks.Task.Delay(1000);
                }

                return false;
            }
            catch (System.OperationCanceledException)
            {
                // Cancellation stops workers before their next file; a file already being retried
                // is not interrupted.
                expectedProcessingCompletedCancellationToken.Cancel();

                throw;
            }
        }
    }
