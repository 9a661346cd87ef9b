// The window-level functions that the components of miteRen.Common.UI and miteRen.Presentation.Client
// call through IJSRuntime.
(function () {
    let registerInstance = null;
    let dotNetInstance = null;

    // The register layout hears about clicks anywhere in the window (its shortcut overlay). The
    // ready-to-edit state registers itself too, but has no method for script to call.
    window.SetRegisterInstance = instance => { registerInstance = instance; };
    window.SetDotNetInstance = instance => { dotNetInstance = instance; };

    window.addEventListener('click', () => {
        if (registerInstance) registerInstance.invokeMethodAsync('OnClickWindowEvent');
    });

    window.addEventListener('beforeunload', () => {
        if (registerInstance) registerInstance.invokeMethodAsync('LogoutCashier');
    });

    function byIdOrInput(id) {
        const element = document.getElementById(id) || document.querySelector('[name="' + id + '"]');
        if (element && element.tagName !== 'INPUT' && element.tagName !== 'TEXTAREA') {
            return element.querySelector('input, textarea') || element;
        }
        return element;
    }

    // Focuses an input (by id) and selects its text, optionally after a delay.
    window.selectText = (id, focus, delay) => {
        const run = () => {
            const element = byIdOrInput(id);
            if (!element) return;
            if (focus !== false && element.focus) element.focus();
            if (element.select) element.select();
        };
        if (delay) setTimeout(run, delay); else run();
    };

    window.removeFocus = () => {
        if (document.activeElement && document.activeElement.blur) document.activeElement.blur();
    };

    function isTextInput(element) {
        return !!element && (element.tagName === 'TEXTAREA' ||
            (element.tagName === 'INPUT' && !['button', 'checkbox', 'radio', 'submit'].includes(element.type)));
    }

    window.isTextboxFocused = () => isTextInput(document.activeElement);
    window.isTextboxPasswordFocused = () => !!document.activeElement && document.activeElement.type === 'password';

    window.HasDialogOpen = () => !!document.querySelector('.k-window, .k-dialog, [role="dialog"]');

    window.focusTelerikAutoCompleteFirst = id => {
        const root = document.getElementById(id);
        const input = root ? (root.tagName === 'INPUT' ? root : root.querySelector('input')) : null;
        if (input) input.focus();
    };

    // Streams a file from .NET (DotNetStreamReference) to a download.
    window.downloadFileFromStream = async (fileName, streamRef) => {
        const buffer = await streamRef.arrayBuffer();
        const url = URL.createObjectURL(new Blob([buffer]));
        const anchor = document.createElement('a');
        anchor.href = url;
        anchor.download = fileName || '';
        anchor.click();
        anchor.remove();
        URL.revokeObjectURL(url);
    };

    // Reports an element's size to a .NET object's OnElementResized({ width, height }).
    const observers = new Map();
    window.resizeObserverInterop = {
        observe: (id, dotNetRef) => {
            const element = document.getElementById(id);
            if (!element) return;
            window.resizeObserverInterop.unobserve(id);
            const observer = new ResizeObserver(entries => {
                const rect = entries[0].contentRect;
                dotNetRef.invokeMethodAsync('OnElementResized', { width: rect.width, height: rect.height });
            });
            observer.observe(element);
            observers.set(id, observer);
        },
        unobserve: id => {
            const observer = observers.get(id);
            if (observer) observer.disconnect();
            observers.delete(id);
        }
    };

    // Shows the indicator element while the tiles container can still scroll horizontally.
    const indicators = new Map();
    function bindIndicator(container, indicator) {
        if (!container || !indicator) return;
        const update = () => {
            const more = container.scrollLeft + container.clientWidth < container.scrollWidth - 1;
            indicator.style.visibility = more ? 'visible' : 'hidden';
        };
        container.addEventListener('scroll', update);
        window.addEventListener('resize', update);
        indicators.set(container, update);
        update();
    }
    window.tilesIndicator = {
        init: (container, indicator) => bindIndicator(container, indicator),
        initForSelector: (containerId, selector, indicator) => {
            const root = document.getElementById(containerId);
            bindIndicator(root ? root.querySelector(selector) : null, indicator);
        },
        initHorizontal: (container, left, right) => {
            if (!container || indicators.has(container)) return;
            const update = () => {
                if (left) left.style.visibility = container.scrollLeft > 0 ? 'visible' : 'hidden';
                if (right) right.style.visibility = container.scrollLeft + container.clientWidth < container.scrollWidth - 1 ? 'visible' : 'hidden';
            };
            container.addEventListener('scroll', update);
            window.addEventListener('resize', update);
            indicators.set(container, update);
            update();
        },
        disposeHorizontal: container => {
            const update = indicators.get(container);
            if (!update) return;
            container.removeEventListener('scroll', update);
            window.removeEventListener('resize', update);
            indicators.delete(container);
        }
    };

    // Scrolling of the invoice item lists (the element with the given id, or its scroll area).
    function scrollArea(id) {
        const root = document.getElementById(id);
        if (!root) return null;
        return root.querySelector('.k-grid-content, .k-listview-content') || root;
    }
    window.InvoiceItemsScrollToStart = (id, delay) =>
        new Promise(resolve => setTimeout(() => { const a = scrollArea(id); if (a) a.scrollTop = 0; resolve(); }, delay || 0));
    window.InvoiceItemsScrollToEnd = (id, delay) =>
        new Promise(resolve => setTimeout(() => { const a = scrollArea(id); if (a) a.scrollTop = a.scrollHeight; resolve(); }, delay || 0));
    // Before a row is deleted, keeps the view from jumping past the shortened list.
    window.InvoiceItemsRefreshScrollBeforeDelete = (id, rowHeight, count) => {
        const a = scrollArea(id);
        if (!a) return;
        const max = Math.max(0, (count - 1) * rowHeight - a.clientHeight);
        if (a.scrollTop > max) a.scrollTop = max;
    };

    // The customer display window.
    window.customerDisplay = {
        scrollReceiptToTop: () => {
            const receipt = document.querySelector('.customer-display-receipt, .receipt');
            if (receipt) receipt.scrollTop = 0;
        },
        ensureVideoPlayback: () => {
            document.querySelectorAll('video').forEach(v => { if (v.paused) { v.muted = true; v.play().catch(() => { }); } });
        }
    };

})();
