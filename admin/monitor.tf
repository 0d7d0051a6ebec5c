<html>
<head>
<title>fenvozo administration - Monitor</title>
<meta http-equiv="refresh" content="%interval%; url=/admin?form=monitor&amp;action=refresh">
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Monitor</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="monitor">
<div class="error">%error_message%</div>
<table class="fields" border="1">
<tr><th>Server</th><th>State</th><th>Response (ms)</th><th>Connections</th><th>Maximum connections</th><th>Actual connections</th><th>Used connections</th><th>Up (d h:m:s)</th></tr>
%status%<tr><td>%server%</td><td>%state%</td><td>%response_time%</td><td>%connections%</td><td>%max_connections%</td><td>%actual_connections%</td><td>%used_connections%</td><td>%start_time%</td></tr>
%status%</table>
<p>
<input type="submit" name="action" value="Select">
<input type="submit" name="action" value="Refresh">
<input type="submit" name="action" value="Log Out">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
