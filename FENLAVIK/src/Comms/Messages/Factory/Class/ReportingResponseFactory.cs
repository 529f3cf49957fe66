/*
 * Builds reporting response messages and keeps the state needed to decode periodic reports.
 * SetState and SetSpecialCfg responses rebuild a map from each reported id to its value type and
 * byte size, and SetState also records the protocol version. SendReport responses are parsed with
 * that stored version and map, with one retry as version 1 when a version 2 parse fails. Because
 * the map and version live in the instance, a SetState or SetSpecialCfg has to arrive before the
 * reports it describes.
 */
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Models.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FENLAVIK.Util.Log;

namespace FENLAVIK.Comms.Messages.Factory.Class {
    class ReportingResponseFactory : AbstractMessageFactory {
        #region Private methods

        /// <summary>
        /// Gives the wire width of one reported value in bytes: 4 for a float, 2 for 16-bit
        /// integers, 1 for 8-bit integers and booleans.
        /// </summary>
        private int ReportingTypeSize (ReportingType type) {
            int sizeOfType;
            switch (type) {
                case ReportingType.FLOAT_4B:
                    sizeOfType = 4;
                    break;

                case ReportingType.INT_2B:
                case ReportingType.UINT_2B:
                    sizeOfType = 2;
                    break;

                case ReportingType.INT_1B:
                case ReportingType.UINT_1B:
                case ReportingType.BOOL_1B:
                    sizeOfType = 1;
                    break;

                // Any other type code, such as an unknown byte cast from the entity map, is sized
                // as 4 bytes.
                default:    // should never be reached
                    sizeOfType = 4;
                    break;
            }

            return sizeOfType;
        }

        /// <summary>
        /// Starts at V1 until a SetState response supplies the version; the version 2 fallback can
        /// also set it back to V1.
        /// </summary>
        private ReportingVersion ReportingVersion = ReportingVersion.V1;
        /// <summary>
        /// Maps each reported id to its type and byte size, read by SendReportResponse. A repeated
        /// id in one entity map keeps only its last entry.
        /// </summary>
        private Dictionary<UInt16, Tuple<ReportingType, int>> ReportedLinks = new Dictionary<ushort, Tuple<ReportingType, int>>();

        #endregion

        public ReportingResponseFactory() {
        }
        private static ILogger Logger = LogRepository.Instance["Comms"];

        /// <summary>
        /// These counters are static, so the rate is measured over all instances together.
        /// </summary>
        private static Stopwatch sw =  new Stopwatch();
        private static int msg_cnt = 0;

        public override MessageFrame createMessage(byte[] bytes, int index) {
            MessageFrame messageFrame = null;
            var myPayload = bytes.Skip(index + 1).ToArray();
            var myCommand = (ReportingCommand)bytes[index];

            if (ReportingCommand.SetState == myCommand) {
                // The old map is cleared first, so ids missing from the new configuration are not
                // decoded with stale sizes.
                ReportedLinks.Clear();
                var response = new SetStateResponse(myPayload);
                // SetSpecialCfg does not touch the version; only this branch and the fallback
                // change it.
                this.ReportingVersion = response.ProtoVersion;
                foreach (var m in response.EntityMap) {
                    ReportingType type = (ReportingType)m.type;
                    ReportedLinks[m.id] = new Tuple<ReportingType, int>(type, ReportingTypeSize(type));
                }
                messageFrame = response;
            } else if (ReportingCommand.SetSpecialCfg == myCommand) {
                // Replaces the map in the same way as SetState but keeps the current protocol
                // version.
                ReportedLinks.Clear();
                var response = new SetSpecialCfgResponse(myPayload);
                foreach (var m in response.EntityMap) {
                    ReportingType type = (ReportingType)m.type;
                    ReportedLinks[m.id] = new Tuple<ReportingType, int>(type, ReportingTypeSize(type));
                }
                messageFrame = response;
            } else if (ReportingCommand.SendAck == myCommand) {

                messageFrame = new SendAckResponse(myPayload);

            } else if (ReportingCommand.SendReport == myCommand) {
            	// The rate is printed on the 51st report after each reset. For example, 51 reports
            	// over 500 ms print 51*1000/500 = 102 reports per second.
            	msg_cnt++;
            	if (msg_cnt > 50) {
            		TimeSpan el = sw.Elapsed;
            		sw.Restart();
            		Console.WriteLine("{0}:{1}:Reporting speed: [{2}].", "ReportingResponseFactory", "createMessage", msg_cnt*1000/el.TotalMilliseconds);
            		msg_cnt = 0;
            	}
                try {
                    // Decodes with the version and map held now, so a report is read against the
                    // most recent configuration.
                    messageFrame = new SendReportResponse(myPayload, ReportingVersion, ReportedLinks);
                }
                catch (Exception) {
                    // If a version 2 parse fails, it is retried as version 1. When that works, the
                    // factory switches to V1 for good and empties the map, so later reports use an
                    // empty map until a new configuration arrives.
                    bool be_throwing = false;
                    try {
                        // Try to fallback to v1 reporting
                        if (ReportingVersion == ReportingVersion.V2) {
                            messageFrame = new SendReportResponse(myPayload, ReportingVersion.V1, ReportedLinks);//"fallback" a v1
                            ReportingVersion = ReportingVersion.V1;
                            ReportedLinks.Clear();
                        }
                    }
                    catch (Exception) {
                        // The flag lets the original exception be rethrown from the outer catch,
                        // rather than the one from the retry.
                        be_throwing = true; 
                    }
                    if (be_throwing) { 
                        // When the stored version is not V2, nothing is retried, the exception is
                        // not rethrown, and the method returns null.
                        throw; 
                    }
                }
            }

            return messageFrame;
        }
    }
}
