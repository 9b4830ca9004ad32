/*
 * Holds one immutable error record: source and target names, a category, when it occurred, an
 * elapsed tick count, a message, a reference and a set of tags. Every value is fixed by the
 * internal constructor, so only code in the same assembly can build one. The values are read back
 * through accessor methods, with Message the one property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

    public sealed class ErrorReport {
        private readonly string sourceName;
        private readonly string targetName;
        private readonly string category;
        private readonly DateTimeOffset occurredAt;
        private readonly long elapsedTicks;

        private readonly string message;
        private readonly string reference;
        private readonly IReadOnlyCollection<string> tags;

        internal ErrorReport(
            string sourceName, 
            string targetName, 
            string category,
            DateTimeOffset occurredAt,
            long elapsedTicks,
            string message,
            string reference,
            ISet<string> tags) {
            this.sourceName = sourceName;
            this.targetName = targetName;
            this.category = category;
            this.occurredAt = occurredAt;
            this.elapsedTicks = elapsedTicks;
            this.message = message;
            this.reference = reference;
            // Copies the set into a read-only list, so later changes to the caller's set never
            // reach the report; tags must not be null, and they keep the set's enumeration order.
            this.tags = new ReadOnlyCollection<string>(tags.AsEnumerable().ToList());
        }

        public string SourceName() {
            return this.sourceName;
        }

        public string TargetName() {
            return this.targetName;
        }

        public string Category() {
            return this.category;
        }

        public DateTimeOffset OccurredAt() {
            return this.occurredAt;
        }

        public long ElapsedTicks() {
            return this.elapsedTicks;
        }

        public string Message {
            get { return this.message; }
        }

        public string Reference() {
            return this.reference;
        }

        public IReadOnlyCollection<string> Tags() {
            return this.tags;
        }
    }
