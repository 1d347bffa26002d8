/*
 * Web API controller exposing the broadcaster over HTTP through named actions. Each action logs
 * the request, checks that its dependency was injected, and calls device detection or storage. A
 * missing dependency is raised as NullReferenceException and answered with 500 carrying the
 * message; any other exception becomes a bare 500. Successful calls return 200 with a bool or the
 * broadcaster object, so a false body, not a status code, signals that an operation did not take
 * effect.
 */
using Common.Internal;
using Contract.ChromaBroadcasterLib;
using ChromaBroadcasterLib.Common;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace ChromaBroadcasterLib.Controller
{
    public class ChromaBroadcasterController : ApiController
    {
        private readonly ITextLogger _logger;
        private readonly IChromaBroadcasterManager _manager;
        private readonly IChromaBroadcasterDeviceDetection _deviceDetection;
        private readonly IChromaBroadcasterStorage _storage;
        private readonly IChromaBroadcasterSettingsManager _settingsManager;
        
        public ChromaBroadcasterController(ITextLogger logger, IChromaBroadcasterManager manager, IChromaBroadcasterDeviceDetection deviceDetection, IChromaBroadcasterStorage storage, IChromaBroadcasterSettingsManager settingsManager)
        {
            _logger = logger;
            _manager = manager;
            _deviceDetection = deviceDetection;
            _storage = storage;
            _settingsManager = settingsManager;
        }

        [ActionName("get")]
        public IHttpActionResult GetChromaBroadcaster()
        {
            this._logger.Info("GetChromaBroadcaster: Received getchromabroadcaster command from client.");

            // The out argument overwrites this instance, so the response carries whatever
            // detection produced.
            ChromaBroadcaster cb = new ChromaBroadcaster();
            try
            {
                if (this._deviceDetection != null)
                {
                    // A false return is turned into a plain Exception, which the second catch
                    // answers with a 500 and no message body.
                    if (!this._deviceDetection.GetChromaBroadcaster(out cb))
                    {
                        throw new Exception("Failed to get chroma broadcaster");
                    }
                }
                else
                {
                    throw new NullReferenceException("GetChromaBroadcaster: _deviceDetection instance is null.");
                }
            }
            catch (NullReferenceException nre)
            {
                this._logger.Error(nre.Message);
                return this.Content(HttpStatusCode.InternalServerError, nre.Message);
            }
            catch (Exception ex)
            {
                this._logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(cb);
        }

        [ActionName("putglobalenabled")]
        public IHttpActionResult PutChromaBroadcasterGlobalEnabled(bool state)
        {
            this._logger.Info("PutChromaBroadcasterGlobalEnabled: Received putglobalenabled command from client.");
            bool isSuccess = false;

            try
            {
                if (this._deviceDetection != null)
                {
                    // The SetGlobalEnabled result becomes the response body; the settings refresh
                    // runs whether it succeeded or not.
                    isSuccess = this._deviceDetection.SetGlobalEnabled(state);
                    // If _settingsManager is null this throws a runtime NullReferenceException,
                    // which the first catch also answers with 500 and its message.
                    this._settingsManager.RefreshChromaBroadcasterSettings();
                }
                else
                {
                    throw new NullReferenceException("PutChromaBroadcasterGlobalEnabled: _deviceDetection instance is null.");
                }
            }
            catch (NullReferenceException nre)
            {
                this._logger.Error(nre.Message);
                return this.Content(HttpStatusCode.InternalServerError, nre.Message);
            }
            catch (Exception ex)
            {
                this._logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(isSuccess);
        }

        [ActionName("putapp")]
        public IHttpActionResult PutChromaBroadcasterApp([FromBody] ChromaBroadcasterApp app)
        {
            this._logger.Info("PutChromaBroadcasterApp: Received putapp command from client.");
            bool isSuccess = false;

            // A null app returns 200 with false rather than an error status.
            if(app == null)
            {
                this._logger.Info("PutChromaBroadcasterApp: app is null.");
                return Ok(isSuccess);
            }

            try
            {
                if (this._deviceDetection != null)
                {
                    // Only State equal to APP_STATE.STREAMING enables the app; every other state
                    // value disables it.
                    isSuccess = this._deviceDetection.SetAppEnabled(app.Name, (app.State == (uint)APP_STATE.STREAMING) ? true : false);
                    this._settingsManager.RefreshChromaBroadcasterSettings();
                }
                else
                {
                    throw new NullReferenceException("PutChromaBroadcasterApp: _deviceDetection instance is null.");
                }
            }
            catch (NullReferenceException nre)
            {
                this._logger.Error(nre.Message);
                return this.Content(HttpStatusCode.InternalServerError, nre.Message);
            }
            catch (Exception ex)
            {
                this._logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(isSuccess);
        }

        [ActionName("getbroadcaststatus")]
        public IHttpActionResult GetChromaBroadcastingStatus(string appName)
        {
            this._logger.Info("GetChromaBroadcastingStatus: Received getbroadcaststatus command from client.");
            bool isAppStreaming = false;
            try
            {
                if (this._deviceDetection != null)
                { 
                    // isAppStreaming is passed by ref and filled by detection; a true return sends
                    // it straight back.
                    bool isSuccess = this._deviceDetection.GetAppStreamingState(appName, ref isAppStreaming);
                    if (isSuccess == true)
                    {
                        return Ok(isAppStreaming);
                    }
                }
                else
                {
                    throw new NullReferenceException("GetChromaBroadcastingStatus: _deviceDetection instance is null.");
                }
            }
            catch (NullReferenceException nre)
            {
                this._logger.Error(nre.Message);
                return this.Content(HttpStatusCode.InternalServerError, nre.Message);
            }
            catch (Exception ex)
            {
                this._logger.Error(ex.Message);
                return InternalServerError();
            }

            // Reached when detection returns false: the response is still 200, with whatever
            // isAppStreaming holds after the call, which is false unless detection changed it.
            return Ok(isAppStreaming);
        }

        [ActionName("deleteall")]
        [HttpDelete]
        public IHttpActionResult DeleteAll()
        {
            this._logger.Info("DeleteAll: Received deleteall command from client.");
            bool result = false;


            try
            {
                if(this._storage != null)
                {
                    // The response body is the storage's DeleteAll result.
                    result = this._storage?.DeleteAll() ?? false;
                }
                else
                {
                    throw new NullReferenceException("DeleteAll: _storage instance is null.");
                }
            }
            catch (NullReferenceException nre)
            {
                this._logger.Error(nre.Message);
                return this.Content(HttpStatusCode.InternalServerError, nre.Message);
            }
            catch (Exception ex)
            {
                this._logger.Error(ex.Message);
                return InternalServerError();
            }

            return Ok(result);
        }
    }
}
