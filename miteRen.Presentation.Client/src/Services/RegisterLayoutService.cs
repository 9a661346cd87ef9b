/*
 * Keeps the register screen's preset view state for the current device company and cashier: which
 * of the Simple or Extended settings is active, six splitter widths, and named grid states.
 * LoadSettings fills this state from a process-wide static cache, or from a waiter completed by
 * another load on this instance. Otherwise it sends MediatR queries for a user record, then a
 * company default, and if neither exists it stores a fresh model. Width setters and SaveGrid write
 * into the active settings object, and SaveSettings serializes the whole model into a
 * "PresetViewState" parameter and then refreshes the cache. Cache entries are keyed
 * "CompanyID_cashierId", and ChangeLayout flips the mode and raises OnLayoutParamsChanged.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.PresetView;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Services
{
    /// <summary>
    /// Each instance holds the state for whoever is currently logged in. The static cache is shared
    /// by every instance in the process, while _pending waiters belong to this instance only.
    /// </summary>
    public class RegisterLayoutService
    {
        private readonly IMediator Mediator;
        private readonly IPosAppContext PosContext;
        private readonly IRegisterLoginService RegisterLoginService;

        /// <summary>
        /// Raised only from ChangeLayout, through RaiseOnLayoutParamsChanged, so PropertyName
        /// arrives as "ChangeLayout". The width setters do not raise it.
        /// </summary>
        public event EventHandler<RegisterLayoutServiceParamsChangedArgs>? OnLayoutParamsChanged;

        /// <summary>
        /// The stored parameter record that SaveSettings reuses, so repeated saves go to the same
        /// Id. LoadSettings sets it when a user record is found or when a fresh one is stored
        /// successfully.
        /// </summary>
        private ParameterDto? StateParameter { get; set; }
        /// <summary>
        /// Holds the mode plus both the Simple and the Extended settings. It stays null until
        /// LoadSettings runs or a width setter creates it.
        /// </summary>
        public StatePresetViewModel StatePresetView { get; private set; }
        /// <summary>
        /// After LoadSettings or ChangeLayout this is the same object as the active settings inside
        /// StatePresetView, so writes through the width setters or SaveGrid show up here too.
        /// </summary>
        public PresetViewStateModel PresetViewSettingsState { get; private set; }

        /// <summary>
        /// Keyed by device company and cashier id, for example company "C1" and cashier "42" give
        /// "C1_42". Only SetCached writes it and nothing removes entries.
        /// </summary>
        private static readonly Dictionary<string, StatePresetViewModel> _cache = new();
        /// <summary>
        /// Dictionary is not thread-safe, so every read and write of _cache goes through this lock.
        /// </summary>
        private static readonly object _cacheLock = new();
        /// <summary>
        /// One waiter per cache key, added by LoadSettings on a cache miss and removed and
        /// completed by SignalPending. Because this is per instance, only loads, saves or a Warmup
        /// on this same instance complete it.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<StatePresetViewModel>> _pending = new();
        /// <summary>
        /// With WhenWritingNull, null properties are left out of the JSON, so on reading they keep
        /// whatever the model's own initialization gives them.
        /// </summary>
        private readonly JsonSerializerOptions JsonSerializerOptions;

        /// <summary>
        /// Backing fields holding percentage strings such as "50%". The constructor seeds them, and
        /// the loaders overwrite them through the public setters.
        /// </summary>
        private string selectingPaymentOptionsLeftSideWidth;
        private string readyToEditLeftSideWidth;
        private string readyToEditDeliveryNoteLeftSideWidth;
        private string issuedDeliveryNoteLeftSideWidth;
        private string issuedInvoicesLeftSideWidth;
        private string deliveryNoteLeftSideWidth;

        /// <summary>
        /// TryRemove lets only one caller take a given waiter, and TrySetResult does not throw if
        /// it was already completed. A null key does nothing.
        /// </summary>
        private void SignalPending(string? cacheKey, StatePresetViewModel state)
        {
            if (cacheKey != null && _pending.TryRemove(cacheKey, out var tcs))
                tcs.TrySetResult(state);
        }

        /// <summary>
        /// Static helper; the lock keeps the lookup consistent with concurrent SetCached calls from
        /// any instance.
        /// </summary>
        private static bool TryGetCached(string key, out StatePresetViewModel value)
        {
            lock (_cacheLock)
                return _cache.TryGetValue(key, out value!);
        }

        /// <summary>
        /// Adds or replaces the entry. The model is stored by reference, so later edits to it are
        /// seen by every instance that reads this key.
        /// </summary>
        private static void SetCached(string key, StatePresetViewModel value)
        {
            lock (_cacheLock)
                _cache[key] = value;
        }

        /// <summary>
        /// Each width setter follows the same pattern. An equal string is ignored; otherwise the
        /// value goes into the active mode's settings only, and a model is created first if none is
        /// loaded. For example, in Extended mode setting "60%" updates
        /// ExtendedSettings.SelectingPaymentLeftRightPercentage and leaves SimpleSettings as it
        /// was.
        /// </summary>
        public string SelectingPaymentOptionsLeftSideWidth
        {
            get { return selectingPaymentOptionsLeftSideWidth; }
            set
            {
                if (!selectingPaymentOptionsLeftSideWidth.Equals(value))
                {
                    selectingPaymentOptionsLeftSideWidth = value;

                    StatePresetView ??= new StatePresetViewModel();

                    if (StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple)
                    {
                        StatePresetView.SimpleSettings.SelectingPaymentLeftRightPercentage = value;
                    }
                    else
                    {
                        StatePresetView.ExtendedSettings.SelectingPaymentLeftRightPercentage = value;
                    }
                }
            }
        }
        /// <summary>
        /// Maps to RegisterLeftRightPercentage in the active settings.
        /// </summary>
        public string ReadyToEditLeftSideWidth
        {
            get { return readyToEditLeftSideWidth; }
            set
            {
                if (!readyToEditLeftSideWidth.Equals(value))
                {
                    readyToEditLeftSideWidth = value;

                    StatePresetView ??= new StatePresetViewModel();

                    if (StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple)
                    {
                        StatePresetView.SimpleSettings.RegisterLeftRightPercentage = value;
                    }
                    else
                    {
                        StatePresetView.ExtendedSettings.RegisterLeftRightPercentage = value;
                    }
                }
            }
        }
        /// <summary>
        /// Writes RegisterDeliveryNoteLeftRightPercentage, the same model property
        /// DeliveryNoteLeftSideWidth writes. Whichever of the two is set last is what SaveSettings
        /// stores.
        /// </summary>
        public string ReadyToEditDeliveryNoteLeftSideWidth
        {
            get { return readyToEditDeliveryNoteLeftSideWidth; }
            set
            {
                if (!readyToEditDeliveryNoteLeftSideWidth.Equals(value))
                {
                    readyToEditDeliveryNoteLeftSideWidth = value;

                    StatePresetView ??= new StatePresetViewModel();

                    if (StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple)
                    {
                        StatePresetView.SimpleSettings.RegisterDeliveryNoteLeftRightPercentage = value;
                    }
                    else
                    {
                        StatePresetView.ExtendedSettings.RegisterDeliveryNoteLeftRightPercentage = value;
                    }
                }
            }
        }
        /// <summary>
        /// Maps to IssuedDeliveryNoteLeftRightPercentage in the active settings.
        /// </summary>
        public string IssuedDeliveryNoteLeftSideWidth
        {
            get { return issuedDeliveryNoteLeftSideWidth; }
            set
            {
                if (!issuedDeliveryNoteLeftSideWidth.Equals(value))
                {
                    issuedDeliveryNoteLeftSideWidth = value;

                    StatePresetView ??= new StatePresetViewModel();

                    if (StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple)
                    {
                        StatePresetView.SimpleSettings.IssuedDeliveryNoteLeftRightPercentage = value;
                    }
                    else
                    {
                        StatePresetView.ExtendedSettings.IssuedDeliveryNoteLeftRightPercentage = value;
                    }
                }
            }
        }
        /// <summary>
        /// Maps to IssuedInvoicesLeftRightPercentage in the active settings.
        /// </summary>
        public string IssuedInvoicesLeftSideWidth
        {
            get { return issuedInvoicesLeftSideWidth; }
            set
            {
                if (!issuedInvoicesLeftSideWidth.Equals(value))
                {
                    issuedInvoicesLeftSideWidth = value;

                    StatePresetView ??= new StatePresetViewModel();

                    if (StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple)
                    {
                        StatePresetView.SimpleSettings.IssuedInvoicesLeftRightPercentage = value;
                    }
                    else
                    {
                        StatePresetView.ExtendedSettings.IssuedInvoicesLeftRightPercentage = value;
                    }
                }
            }
        }
        /// <summary>
        /// Shares RegisterDeliveryNoteLeftRightPercentage with
        /// ReadyToEditDeliveryNoteLeftSideWidth. After any load both backing fields hold that same
        /// value, even though the constructor seeds them differently.
        /// </summary>
        public string DeliveryNoteLeftSideWidth
        {
            get { return deliveryNoteLeftSideWidth; }
            set
            {
                if (!deliveryNoteLeftSideWidth.Equals(value))
                {
                    deliveryNoteLeftSideWidth = value;

                    StatePresetView ??= new StatePresetViewModel();

                    if (StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple)
                    {
                        StatePresetView.SimpleSettings.RegisterDeliveryNoteLeftRightPercentage = value;
                    }
                    else
                    {
                        StatePresetView.ExtendedSettings.RegisterDeliveryNoteLeftRightPercentage = value;
                    }
                }
            }
        }
        /// <summary>
        /// Falls back to Simple while no model is loaded.
        /// </summary>
        public Common.Enumerations.PresetViewMode PresetViewMode => StatePresetView?.PresetViewMode ?? Common.Enumerations.PresetViewMode.Simple;
        /// <summary>
        /// False while no active settings object has been chosen.
        /// </summary>
        public bool LastItemsStateItemGrid => PresetViewSettingsState != null && PresetViewSettingsState.LastItemsStateItemGrid;

        public RegisterLayoutService(IMediator mediator, IPosAppContext posContext, IRegisterLoginService registerLoginService)
        {
            Mediator = mediator;
            PosContext = posContext;
            RegisterLoginService = registerLoginService;
            // These options are used for saving through SaveSettings and for every read here. The
            // fresh record created in LoadSettings is serialized without them.
            JsonSerializerOptions = new JsonSerializerOptions
            {
                DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
            };

            // Defaults used until a load replaces them. Setters compare against these, so a loaded
            // value equal to the default is not written back.
            selectingPaymentOptionsLeftSideWidth = "50%";
            readyToEditLeftSideWidth = "50%";
            readyToEditDeliveryNoteLeftSideWidth = "50%";
            issuedDeliveryNoteLeftSideWidth = "50%";
            issuedInvoicesLeftSideWidth = "50%";
            // This width alone starts at 40%, while the others start at 50%.
            deliveryNoteLeftSideWidth = "40%";
        }

        /// <summary>
        /// Returns the saved record, or null when cancelled, when there is no device company or
        /// cashier, when the save command reports failure, or when any exception is caught below.
        /// Callers therefore see null for every failure.
        /// </summary>
        public async Task<ParameterDto?> SaveSettings(CancellationToken cancellationToken = default)
        {
            if (cancellationToken.IsCancellationRequested)
                return null;

            try
            {
                var currentPosCompanyID = PosContext.CurrentPosDevice?.CompanyID;
                var currentLoggedUserId = RegisterLoginService.CurrentCashier?.Id;
                if (string.IsNullOrEmpty(currentPosCompanyID) || string.IsNullOrEmpty(currentLoggedUserId))
                    return null;

                // When no earlier load kept a record, the stored one is fetched first so its Id is
                // reused rather than a second record being created.
                if (StateParameter == null)
                {
                    var stored = await Mediator.Send(new GetParameterQuery
                    {
                        Name = "PresetViewState",
                        UserId = currentLoggedUserId
                    }, cancellationToken);
                    if (stored?.Succeeded == true && stored.Data != null)
                        StateParameter = stored.Data;
                }

                // A record for another company or cashier, for example after a cashier switch, is
                // not overwritten; a new record with a new UUID is built instead.
                if (StateParameter == null || StateParameter.BackendCompanyId != currentPosCompanyID || StateParameter.UserId != currentLoggedUserId)
                {
                    StateParameter = new ParameterDto()
                    {
                        Id = GuidHelper.GetUUID(),
                        BackendCompanyId = currentPosCompanyID,
                        UserId = currentLoggedUserId,
                        Name = "PresetViewState"
                    };
                }

                // Both the Simple and Extended settings are serialized together, so saving in one
                // mode keeps the other mode's values.
                StateParameter.Value = JsonSerializer.Serialize(StatePresetView ?? new StatePresetViewModel(), JsonSerializerOptions);

                var saveParameter = new SaveParameterCommand()
                {
                    Parameter = StateParameter,
                    SaveRemotely = true
                };
                var result = await Mediator.Send(saveParameter, cancellationToken);
                if (!result)
                    return null;

                // The cache and the waiters are updated only after the save succeeds, using the
                // device and cashier as they are now.
                var currentPosDevice = PosContext.CurrentPosDevice;
                var currentUser = RegisterLoginService.CurrentCashier;
                if (currentPosDevice != null && currentUser != null)
                {
                    var cacheKey = $"{currentPosDevice.CompanyID}_{currentUser.Id}";
                    // When StatePresetView is null, the cache and the waiter each receive their
                    // own new default model.
                    SetCached(cacheKey, StatePresetView ?? new StatePresetViewModel());
                    SignalPending(cacheKey, StatePresetView ?? new StatePresetViewModel());
                }

                return StateParameter;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// stateValue must be the exact name, case included, of a property on PresetViewStateModel,
        /// read by reflection from the active settings. Returns null when nothing is loaded, when
        /// the name matches no property, when the value is null, or when the stored object is not a
        /// GridState&lt;T&gt; for this T.
        /// </summary>
        public GridState<T>? LoadGrid<T>(string stateValue)
        {
            if (StatePresetView != null)
            {
                var property = typeof(PresetViewStateModel).GetProperty(stateValue);
                if (StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple)
                {
                    var tempState = property?.GetValue(StatePresetView.SimpleSettings) as GridState<T>;
                    if (tempState == null)
                        return null;

                    // The returned state carries only the group, filter, sort and column members;
                    // any other grid state members keep their defaults.
                    var state = new GridState<T>()
                    {
                        GroupDescriptors = tempState.GroupDescriptors,
                        FilterDescriptors = tempState.FilterDescriptors,
                        SortDescriptors = tempState.SortDescriptors,
                        ColumnStates = tempState.ColumnStates
                    };
                    return state;
                }
                else
                {
                    var tempState = property?.GetValue(StatePresetView.ExtendedSettings) as GridState<T>;
                    if (tempState == null)
                        return null;

                    var state = new GridState<T>()
                    {
                        GroupDescriptors = tempState.GroupDescriptors,
                        FilterDescriptors = tempState.FilterDescriptors,
                        SortDescriptors = tempState.SortDescriptors,
                        ColumnStates = tempState.ColumnStates
                    };
                    return state;
                }
            }
            return null;
        }
        /// <summary>
        /// Stores the group, filter, sort and column members under the property named stateValue in
        /// the active settings; an unknown name is skipped without error. SaveSettings runs in
        /// every case, even with no model loaded, in which case it persists a default model.
        /// </summary>
        public Task SaveGrid<T>(GridState<T> gridState, string stateValue)
        {
            if (StatePresetView != null)
            {
                var state = new GridState<T>()
                {
                    GroupDescriptors = gridState.GroupDescriptors,
                    FilterDescriptors = gridState.FilterDescriptors,
                    SortDescriptors = gridState.SortDescriptors,
                    ColumnStates = gridState.ColumnStates
                };
                // PropertyInfo.SetValue throws an ArgumentException if the property's type cannot
                // hold a GridState<T>.
                var property = typeof(PresetViewStateModel).GetProperty(stateValue);
                if (StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple)
                {
                    property?.SetValue(StatePresetView.SimpleSettings, state);
                }
                else
                {
                    property?.SetValue(StatePresetView.ExtendedSettings, state);
                }

                var currentPosDevice = PosContext.CurrentPosDevice;
                var currentUser = RegisterLoginService.CurrentCashier;
                if (currentPosDevice != null && currentUser != null)
                {
                    var cacheKey = $"{currentPosDevice.CompanyID}_{currentUser.Id}";
                    // The cache is updated before the remote save, so the in-memory state keeps
                    // the new grid layout even if SaveSettings then fails.
                    SetCached(cacheKey, StatePresetView);
                    SignalPending(cacheKey, StatePresetView);
                }
            }
            return SaveSettings();
        }
        /// <summary>
        /// Sources are tried in order: the static cache, a waiter completed within 200 ms, the
        /// user's stored record, the company default, and finally a new model that is also saved.
        /// The widths are then copied from the active settings.
        /// </summary>
        public async Task LoadSettings()
        {
            var device = PosContext.CurrentPosDevice;
            var cashier = RegisterLoginService.CurrentCashier;
            // A null key, meaning no device or cashier, turns off the cache and waiter paths and
            // skips all queries. Only the width refresh at the end can run then.
            var cacheKey = device != null && cashier != null
                ? $"{device.CompanyID}_{cashier.Id}"
                : null;

            // Fast path: already loaded in memory
            if (cacheKey != null && TryGetCached(cacheKey, out var cached))
            {
                // The cached object itself is taken, not a copy, so later setter or SaveGrid edits
                // change the cache entry for this key too.
                StatePresetView = cached;
                PresetViewSettingsState = StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple
                        ? StatePresetView.SimpleSettings
                        : StatePresetView.ExtendedSettings;
                // Each setter writes the value back into the same active settings it came from, so
                // the model is unchanged. For example, field "50%" with loaded "65%" leaves the
                // field at "65%" and the model property at "65%".
                SelectingPaymentOptionsLeftSideWidth = PresetViewSettingsState.SelectingPaymentLeftRightPercentage;
                ReadyToEditLeftSideWidth = PresetViewSettingsState.RegisterLeftRightPercentage;
                IssuedInvoicesLeftSideWidth = PresetViewSettingsState.IssuedInvoicesLeftRightPercentage;
                DeliveryNoteLeftSideWidth = PresetViewSettingsState.RegisterDeliveryNoteLeftRightPercentage;
                IssuedDeliveryNoteLeftSideWidth = PresetViewSettingsState.IssuedDeliveryNoteLeftRightPercentage;
                // Reads the same property as DeliveryNoteLeftSideWidth above.
                ReadyToEditDeliveryNoteLeftSideWidth = PresetViewSettingsState.RegisterDeliveryNoteLeftRightPercentage;
                
                return;
            }

            // A second LoadSettings on this instance for the same key gets the same waiter, so it
            // can finish from the first load's result.
            TaskCompletionSource<StatePresetViewModel>? tcs = null;
            if (cacheKey != null)
                tcs = _pending.GetOrAdd(cacheKey, _ => new TaskCompletionSource<StatePresetViewModel>());

            // Waits at most 200 ms. If Warmup or another load on this instance signals in time, no
            // query is sent. On a timeout the waiter stays registered, and this method's own
            // result completes it later.
            if (tcs != null && await Task.WhenAny(tcs.Task, Task.Delay(200)) == tcs.Task)
            {
                // The task has already completed, so this await returns at once with its result.
                StatePresetView = await tcs.Task;

                PresetViewSettingsState = StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple
                    ? StatePresetView.SimpleSettings
                    : StatePresetView.ExtendedSettings;
                SelectingPaymentOptionsLeftSideWidth = PresetViewSettingsState.SelectingPaymentLeftRightPercentage;
                ReadyToEditLeftSideWidth = PresetViewSettingsState.RegisterLeftRightPercentage;
                IssuedInvoicesLeftSideWidth = PresetViewSettingsState.IssuedInvoicesLeftRightPercentage;
                DeliveryNoteLeftSideWidth = PresetViewSettingsState.RegisterDeliveryNoteLeftRightPercentage;
                IssuedDeliveryNoteLeftSideWidth = PresetViewSettingsState.IssuedDeliveryNoteLeftRightPercentage;
                ReadyToEditDeliveryNoteLeftSideWidth = PresetViewSettingsState.RegisterDeliveryNoteLeftRightPercentage;
                
                return;
            }

            // Without both a device and a cashier, nothing is queried and the current state is
            // kept.
            if (device != null && cashier != null)
            {
                // Try user-specific preset first
                var userParam = await Mediator.Send(new GetParameterQuery
                {
                    Name = "PresetViewState",
                    UserId = cashier.Id
                }).ConfigureAwait(false);

                // After ConfigureAwait(false), the rest of the method may continue off the
                // captured synchronization context, including the property setters below.
                if (userParam?.Succeeded == true && userParam?.Data != null)
                {
                    StateParameter = userParam.Data;
                    // An empty stored value becomes "{}", which gives a model with default values.
                    var pName = !string.IsNullOrEmpty(StateParameter.Value) ? StateParameter.Value : "{}";
                    // JsonSerializer.Deserialize throws on malformed JSON; nothing here catches
                    // it, so the exception reaches the caller and StatePresetView keeps its
                    // previous value.
                    StatePresetView = JsonSerializer.Deserialize<StatePresetViewModel>(pName, JsonSerializerOptions);
                    // The JSON literal null deserializes to null, which is replaced with a default
                    // model.
                    StatePresetView ??= new StatePresetViewModel();
                    if (StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple)
                        PresetViewSettingsState = StatePresetView.SimpleSettings;
                    else
                        PresetViewSettingsState = StatePresetView.ExtendedSettings;
                    if (cacheKey != null)
                    {
                        SetCached(cacheKey, StatePresetView);
                        SignalPending(cacheKey, StatePresetView);
                    }
                }
                else
                {
                    // Fall back to company default
                    var defaultParam = await Mediator.Send(new GetParameterQuery
                    {
                        Name = "DefaultCompanyView"
                    }).ConfigureAwait(false);

                    // The company default selects the active settings from the PresetViewMode it
                    // holds.
                    if (defaultParam?.Succeeded == true && defaultParam?.Data != null)
                    {
                        // StateParameter is not set on this branch, so the first SaveSettings
                        // afterwards looks up or creates a user record, and the company default
                        // record is not changed. An empty default value gives a new model in
                        // Simple mode.
                        if (string.IsNullOrEmpty(defaultParam?.Data.Value))
                        {
                            StatePresetView = new StatePresetViewModel();
                            PresetViewSettingsState = StatePresetView.SimpleSettings;
                        }
                        else
                        {
                            var defaultValue = defaultParam.Data.Value.ToString();
                            StatePresetView = JsonSerializer.Deserialize<StatePresetViewModel>(defaultValue, JsonSerializerOptions) ?? new StatePresetViewModel();
                            PresetViewSettingsState = StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple
                                ? StatePresetView.SimpleSettings
                                : StatePresetView.ExtendedSettings;
                        }
                    }
                    else
                    {
                        // No user or company preset exists, so a new default model is stored for
                        // this user. The send is awaited, and a stored record is kept for later
                        // saves. It serializes with default options, so null values are
                        // written too.
                        StatePresetView = new StatePresetViewModel();
                        // The new model's settings are taken from SimpleSettings.
                        PresetViewSettingsState = StatePresetView.SimpleSettings;

                        if (device != null)
                        {
                            var ps = new SaveParameterCommand()
                            {
                                Parameter = new ParameterDto()
                                {
                                    Id = GuidHelper.GetUUID(),
                                    Name = "PresetViewState",
                                    Value = JsonSerializer.Serialize(StatePresetView),
                                    BackendCompanyId = device.CompanyID,
                                    UserId = cashier.Id
                                },
                                SaveRemotely = true
                            };
                            // StateParameter is kept only when the save succeeds. Otherwise the
                            // next SaveSettings fetches the record or creates one.
                            if (await Mediator.Send(ps).ConfigureAwait(false))
                                StateParameter = ps.Parameter;
                        }
                    }
                    // The company default, or the new model, is cached under this user's key, so
                    // later loads in this process reuse it without querying again.
                    if (cacheKey != null)
                    {
                        SetCached(cacheKey, StatePresetView);
                        SignalPending(cacheKey, StatePresetView);
                    }
                }
            }
            // Null only when no device or cashier was available and nothing had been loaded
            // before.
            if (PresetViewSettingsState != null)
            {
                SelectingPaymentOptionsLeftSideWidth = PresetViewSettingsState.SelectingPaymentLeftRightPercentage;
                ReadyToEditLeftSideWidth = PresetViewSettingsState.RegisterLeftRightPercentage;
                IssuedInvoicesLeftSideWidth = PresetViewSettingsState.IssuedInvoicesLeftRightPercentage;
                DeliveryNoteLeftSideWidth = PresetViewSettingsState.RegisterDeliveryNoteLeftRightPercentage;
                IssuedDeliveryNoteLeftSideWidth = PresetViewSettingsState.IssuedDeliveryNoteLeftRightPercentage;
                ReadyToEditDeliveryNoteLeftSideWidth = PresetViewSettingsState.RegisterDeliveryNoteLeftRightPercentage;
            }
        }
        /// <summary>
        /// Fetches every stored "PresetViewState" record and caches each one. The key joins the
        /// current device's company with the record's UserId; the record's own BackendCompanyId is
        /// not used. If Warmup finishes before LoadSettings, that load takes the fast path.
        /// </summary>
        public async Task Warmup()
        {
            var allResult = await Mediator.Send(new GetParametersQuery { Name = "PresetViewState" });
            if (allResult?.Succeeded == true && allResult.Data != null)
            {
                var device = PosContext.CurrentPosDevice;
                foreach (var param in allResult.Data)
                {
                    var key = device != null && !string.IsNullOrEmpty(param.UserId)
                        ? $"{device.CompanyID}_{param.UserId}"
                        : null;
                    // Records without a UserId are skipped, and so is every record when no device
                    // is set.
                    if (string.IsNullOrEmpty(key)) continue;

                    // An empty value becomes "{}", as in LoadSettings.
                    var value = !string.IsNullOrEmpty(param.Value) ? param.Value : "{}";
                    // Malformed JSON throws here, which ends Warmup before the remaining records
                    // are cached.
                    var state = JsonSerializer.Deserialize<StatePresetViewModel>(value, JsonSerializerOptions) ?? new StatePresetViewModel();
                    SetCached(key, state);
                    SignalPending(key, state);
                }
            }
        }
        /// <summary>
        /// Flips between Simple and Extended and refreshes the widths, but does not save;
        /// SaveSettings or SaveView must follow to persist the new mode. When no model can be
        /// loaded, it does nothing.
        /// </summary>
        public async Task ChangeLayout()
        {
            if (StatePresetView == null)
                await LoadSettings();

            if (StatePresetView != null)
            {
                // For example, Simple becomes Extended and Extended becomes Simple. Each mode
                // keeps its own settings object, so the widths now come from the other one.
                if (StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple)
                {
                    StatePresetView.PresetViewMode = Common.Enumerations.PresetViewMode.Extended;
                }
                else
                {
                    StatePresetView.PresetViewMode = Common.Enumerations.PresetViewMode.Simple;
                }

                PresetViewSettingsState = StatePresetView.PresetViewMode == Common.Enumerations.PresetViewMode.Simple
                    ? StatePresetView.SimpleSettings
                    : StatePresetView.ExtendedSettings;
                SelectingPaymentOptionsLeftSideWidth = PresetViewSettingsState.SelectingPaymentLeftRightPercentage;
                ReadyToEditLeftSideWidth = PresetViewSettingsState.RegisterLeftRightPercentage;
                IssuedInvoicesLeftSideWidth = PresetViewSettingsState.IssuedInvoicesLeftRightPercentage;
                DeliveryNoteLeftSideWidth = PresetViewSettingsState.RegisterDeliveryNoteLeftRightPercentage;
                IssuedDeliveryNoteLeftSideWidth = PresetViewSettingsState.IssuedDeliveryNoteLeftRightPercentage;
                ReadyToEditDeliveryNoteLeftSideWidth = PresetViewSettingsState.RegisterDeliveryNoteLeftRightPercentage;
                // CallerMemberName supplies "ChangeLayout" as the PropertyName.
                RaiseOnLayoutParamsChanged();
            }
        }
        /// <summary>
        /// Returns the table list when the active settings flag LastItemsStateItemGrid, and the
        /// tile list otherwise, including when nothing is loaded.
        /// </summary>
        public Model.Register.LayoutButtonType GetLayoutType()
        {
            return PresetViewSettingsState != null
                ? PresetViewSettingsState.LastItemsStateItemGrid ? Model.Register.LayoutButtonType.btnTableList : Model.Register.LayoutButtonType.btnTileList
                : Model.Register.LayoutButtonType.btnTileList;
        }
        /// <summary>
        /// Persists the settings first and passes the saved record with mode to
        /// SaveViewParameterCommand. It returns false without sending when SaveSettings returned
        /// null. Unlike SaveSettings, an exception from this send is not caught.
        /// </summary>
        public async Task<bool> SaveView(int mode)
        {
            var sp = await SaveSettings().ConfigureAwait(false);
            if (sp == null)
            {
                return false;
            }

            var saveViewParameter = new SaveViewParameterCommand()
            {
                Mode = mode,
                Parameter = sp,
                SaveRemotely = true
            };

            return await Mediator.Send(saveViewParameter);
        }

        /// <summary>
        /// The name comes from the calling member. Nothing is raised when there are no subscribers
        /// or the name is empty.
        /// </summary>
        private void RaiseOnLayoutParamsChanged([CallerMemberName] string propertyName = "")
        {
            if (OnLayoutParamsChanged != null && !string.IsNullOrEmpty(propertyName))
                OnLayoutParamsChanged(this, new RegisterLayoutServiceParamsChangedArgs() { PropertyName = propertyName });
        }
    }

    /// <summary>
    /// Carries the name of the member that raised OnLayoutParamsChanged, or an empty string by
    /// default.
    /// </summary>
    public class RegisterLayoutServiceParamsChangedArgs : EventArgs
    {
        public string PropertyName { get; set; } = string.Empty;
    }
}
