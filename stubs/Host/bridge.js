// Part of the host stand-in: gives blazor.webview.js the window.external channel that a native web view
// offers, carried over a WebSocket to the host, and tells the host the tab's focus.
(function () {
    var socket = new WebSocket((location.protocol === 'https:' ? 'wss://' : 'ws://') + location.host + '/_host/ws');
    var pending = [];
    var receive = null;
    socket.onopen = function () { pending.splice(0).forEach(function (m) { socket.send(m); }); };
    socket.onmessage = function (e) {
        if (e.data.indexOf('__host:navigate:') === 0) { location.href = e.data.substring(16); return; }
        if (receive) receive(e.data);
    };
    window.external = {
        sendMessage: function (m) { if (socket.readyState === WebSocket.OPEN) socket.send(m); else pending.push(m); },
        receiveMessage: function (callback) { receive = callback; }
    };
    // The tab's focus, which the host raises as the window's Activated and Deactivated, as a native window's.
    function focus(focused) { window.external.sendMessage('__host:focus:' + focused); }
    window.addEventListener('focus', function () { focus(true); });
    window.addEventListener('blur', function () { focus(false); });
    if (document.hasFocus()) focus(true);
})();
