/*
 * Supplies a Revit failures preprocessor that a caller attaches to a transaction through
 * AttachToTransaction. Revit then calls PreprocessFailures with the failures that transaction
 * raised. It walks the failure messages in order and deletes each warning. For a non-warning whose
 * description contains a fixed text, it selects the detach-elements resolution and ends processing
 * with a request to commit. DescriptionText and SeverityText keep the values read from the last
 * message examined.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using System.ComponentModel;

using Autodesk.Revit.DB;

namespace WELROREN.Command.Failures {
    internal class FailurePreprocessor : IFailuresPreprocessor {
        /// <summary>
        /// Overwritten for each message, so after processing it holds the text of the last message
        /// reached, or a fixed fallback text when that description could not be read.
        /// </summary>
        public string DescriptionText { get; set; }

        public string SeverityText { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FailurePreprocessor() {
            RuntimeSupport.RuntimeInitializer.Initialize();
            DescriptionText = string.Empty;
            SeverityText = string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FailureProcessingResult PreprocessFailures(FailuresAccessor a) {
            IList<FailureMessageAccessor> list = a.GetFailureMessages();
            using (IEnumerator<FailureMessageAccessor> enumerator = list.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    FailureMessageAccessor failureMessageAccessor = enumerator.Current;
                    FailureDefinitionId failureDefinitionId = failureMessageAccessor.GetFailureDefinitionId();
                    // A failure to read the description is absorbed so that the message is still
                    // classified by severity below.
                    try {
                        DescriptionText = failureMessageAccessor.GetDescriptionText();
                    }
                    catch {
                        DescriptionText = NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9720);
                    }
                    
                    // Exceptions from reading, deleting or resolving one message are swallowed, so
                    // the remaining messages are still visited.
                    try {
                        FailureSeverity severity = failureMessageAccessor.GetSeverity();
                        SeverityText = severity.ToString();
                        if (severity == FailureSeverity.Warning) {
                            string defaultResolutionCaption = failureMessageAccessor.GetDefaultResolutionCaption();
                            // Deleting the warning removes it from the failures reported for this
                            // transaction.
                            a.DeleteWarning(failureMessageAccessor);
                        } else {
                            // Only the first matching non-warning is resolved; returning here
                            // leaves any later messages unvisited.
                            if (DescriptionText.Contains(NjqB612NifCWy6mWyX.l91wDKBs2EP5LpEAAP.ksoCFb8qXy(9750))) {
                                failureMessageAccessor.SetCurrentResolutionType(FailureResolutionType.DetachElements);
                                a.ResolveFailure(failureMessageAccessor);
                                return FailureProcessingResult.ProceedWithCommit;
                            }
                        }
                    }
                    catch ( System.Exception ) {
                    }
                }
            }

            // Reached when no message matched the resolve rule, including when the message list is
            // empty; Continue lets Revit go on with its normal handling of the remaining failures.
            return FailureProcessingResult.Continue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Description( "这个方法用在事务开始前，在FailureHandler初始化后调用" )]
        public static void AttachToTransaction(IFailuresPreprocessor preprocessor, Transaction transaction) {
            // Reads the transaction's failure handling options, installs the preprocessor on them
            // and writes them back to the transaction; the attribute above gives the intended call
            // point.
            FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(preprocessor);
            transaction.SetFailureHandlingOptions(failureHandlingOptions);
        }
    }
}
